/*
 * Fills one trophy slot with a tournament reward's icon and values, using icons held by the local
 * leaderboard handler. SetPlayersAndReward stores the handler before building the slot, because
 * createReward reads it. Coin and gem rewards show the amount and rank points. Chest rewards show
 * only rank points plus the chest's icon. Any other reward type leaves the slot unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrophyGroup : MonoBehaviour
{
	[Header("Reward objects")]
	public Text firstRewardValue;

	public Text secondRewardValue;

	public Image rewardIcon;

	private LocalLeaderboardHandler leaderBoard;

	public void SetPlayersAndReward(TournamentReward reward, LocalLeaderboardHandler leaderBoard)
	{
		this.leaderBoard = leaderBoard;
		createReward(reward);
	}

	private void createReward(TournamentReward rewardInfo)
	{
		switch (rewardInfo.reward.rewardType)
		{
		case RewardType.REWARD_COINS:
			// Picks the last icon tier, in list order, whose startValue is strictly below the
			// amount. With tiers starting at 0, 100 and 500, amount 300 picks the 100 tier and
			// amount 100 picks the 0 tier.
			rewardIcon.sprite = leaderBoard.coin.FindLast((LocalLeaderboardHandler.rewardCurrencyIcon x) => rewardInfo.reward.amount > x.startValue).icon;
			firstRewardValue.text = rewardInfo.reward.amount.ToString();
			firstRewardValue.GetComponentInChildren<Image>().sprite = leaderBoard.coinIcon;
			secondRewardValue.text = rewardInfo.rankPoints.ToString();
			secondRewardValue.GetComponentInChildren<Image>().sprite = leaderBoard.rpIcon;
			secondRewardValue.transform.parent.gameObject.SetActive(true);
			break;
		case RewardType.REWARD_GEMS:
			rewardIcon.sprite = leaderBoard.hc.FindLast((LocalLeaderboardHandler.rewardCurrencyIcon x) => rewardInfo.reward.amount > x.startValue).icon;
			firstRewardValue.text = rewardInfo.reward.amount.ToString();
			firstRewardValue.GetComponentInChildren<Image>().sprite = leaderBoard.hcIcon;
			secondRewardValue.text = rewardInfo.rankPoints.ToString();
			secondRewardValue.GetComponentInChildren<Image>().sprite = leaderBoard.rpIcon;
			secondRewardValue.transform.parent.gameObject.SetActive(true);
			break;
		case RewardType.REWARD_CHEST:
		{
			// For chests, the rank points move to the first value slot, and the second slot's
			// parent is hidden.
			firstRewardValue.text = rewardInfo.rankPoints.ToString();
			firstRewardValue.GetComponentInChildren<Image>().sprite = leaderBoard.rpIcon;
			secondRewardValue.transform.parent.gameObject.SetActive(false);
			// The chest icon is looked up in ChestsConfig by the reward's name.
			TokenCurrencyChest chest = ChestsConfig.Instance.GetChest(rewardInfo.reward.rewardName);
			rewardIcon.sprite = chest.ChestIcon;
			break;
		}
		}
	}
}
