/*
 * A single live event reward, either a currency amount or one named chest.
 */
using System;

[Serializable]
public class LiveEventReward
{
	public RewardType rewardType;

	public string chestName;

	public int amount;

	public LiveEventReward(int amount, GameCurrency currency)
	{
		// Any currency other than GEMS becomes a coin reward.
		rewardType = ((currency != GameCurrency.GEMS) ? RewardType.REWARD_COINS : RewardType.REWARD_GEMS);
		this.amount = amount;
		chestName = string.Empty;
	}

	public LiveEventReward(string chestName)
	{
		rewardType = RewardType.REWARD_CHEST;
		this.chestName = chestName;
		amount = 1;
	}
}
