/*
 * Grants the amount times the multiplier in coins through GameData, then fires the one-shot
 * collected callback. The reward string is ignored, and CheckIsValidReward accepts every reward.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "DailyReward", menuName = "Config/DailyRewardType/DailyCoins")]
public class DailyRewardTypeCoins : DailyRewardType
{
    public Sprite icon;

    public override Sprite GetIcon(string inReward)
    {
        return icon;
    }

    public override string GetName(string inReward)
    {
        return Localizer.text("COINS");
    }

    public override void Collect(string inReward, int inAmount, int inMultiplier, DailyRewardContent rewardPanel)
    {
        GameData.Instance.addCoins(inAmount * inMultiplier, "DailyReward", true);
        Collected();
    }

    public override bool CheckIsValidReward(string inReward)
    {
        return true;
    }
}
