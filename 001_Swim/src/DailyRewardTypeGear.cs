/*
 * Treats the reward string as a skill ID in SkillsDictionary, and takes the skill, icon and name
 * from that entry. Collect passes the amount times the multiplier to CollectSkill. IsSkillUnlocked
 * and CanGetTokens replace the base defaults of true with real checks, which lets a tile switch to
 * the alternative reward. Only CheckIsValidReward avoids throwing for an unknown ID.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "DailyReward", menuName = "Config/DailyRewardType/DailyGear")]
public class DailyRewardTypeGear : DailyRewardType
{
    public override Skill GetSkill(string inReward)
    {
        return GameData.Instance.getSkills().SkillsDictionary[inReward];
    }
    public override Sprite GetIcon(string inReward)
    {
        return GameData.Instance.getSkills().SkillsDictionary[inReward].Icon;
    }

    public override void Collect(string inReward, int inAmount, int inMultiplier, DailyRewardContent rewardPanel)
    {
        CollectSkill(inReward,inAmount * inMultiplier,rewardPanel);
    }

    public override bool CheckIsValidReward(string inReward)
    {
        return GameData.Instance.getSkills().SkillsDictionary.ContainsKey(inReward);
    }

    public override string GetName(string inReward)
    {
        return Localizer.text(GameData.Instance.getSkills().SkillsDictionary[inReward].GetName());
    }

    public override bool IsSkillUnlocked(string inReward)
    {
        return CheckIsSkillUnlocked(inReward);
    }
	
    public override bool CanGetTokens(string inReward)
    {
        return CheckCanGetTokens(inReward);
    }
}
