/*
 * Grants the amount times the multiplier in crystals through GameData, then fires the one-shot
 * collected callback. The reward string is ignored, and CheckIsValidReward accepts every reward.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "DailyReward", menuName = "Config/DailyRewardType/DailyCrystal")]
public class DailyRewardTypeCrystal : DailyRewardType
{
    public Sprite icon;

    public override Sprite GetIcon(string inReward)
    {
        return icon;
    }

    public override void Collect(string inReward, int inAmount, int inMultiplier, DailyRewardContent rewardPanel)
    {
        GameData.Instance.addCrystals(inAmount * inMultiplier, "DailyReward");
        Collected();
    }

    public override bool CheckIsValidReward(string inReward)
    {
        return true;
    }

    public override string GetName(string inReward)
    {
        return Localizer.text("CRYSTALS");
    }
}
