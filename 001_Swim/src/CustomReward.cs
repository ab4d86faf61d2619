using System;

/// <summary>
/// A tournament reward parsed from its config text, as live event rewards are: a leading number
/// makes it currency ("500 GEMS" is 500 gems, "200" or "200 COINS" is 200 coins); anything else
/// is the name of a chest, counted as one.
/// </summary>
[Serializable]
public class CustomReward
{
    public RewardType rewardType;
    public int amount;
    public string rewardName;

    public CustomReward(string reward)
    {
        rewardName = reward;
        int count;
        if (int.TryParse(reward.Split(new char[] { ' ' })[0], out count))
        {
            rewardType = reward.ToUpper().Contains("GEMS") ? RewardType.REWARD_GEMS : RewardType.REWARD_COINS;
            amount = count;
        }
        else
        {
            rewardType = RewardType.REWARD_CHEST;
            amount = 1;
        }
    }

    /// <summary>The Resources path of the chest config this reward names.</summary>
    public string getChestFilename()
    {
        return "Config/TokenCurrencyChests/" + rewardName;
    }
}
