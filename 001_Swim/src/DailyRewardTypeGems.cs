/*
 * Grants the amount times the multiplier in gems through GameData, then fires the one-shot
 * collected callback. The reward string is ignored, and CheckIsValidReward accepts every reward.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "DailyReward", menuName = "Config/DailyRewardType/DailyGems")]
public class DailyRewardTypeGems : DailyRewardType
{
    public Sprite icon;

    public override Sprite GetIcon(string inReward)
    {
        return icon;
    }

    public override void Collect(string inReward, int inAmount, int inMultiplier, DailyRewardContent rewardPanel)
    {
        GameData.Instance.addGems(inAmount * inMultiplier, "DailyReward", true);
        Collected();
    }

    public override bool CheckIsValidReward(string inReward)
    {
        return true;
    }

    public override string GetName(string inReward)
    {
        return Localizer.text("GEMS");
    }
}
