/*
 * Abstract base for the kinds of reward a day can grant. Each subclass interprets the reward
 * string in its own way and implements collection, validity, icon and name. OnCollected is a
 * one-shot callback: Collected invokes it and then clears it, so a caller must assign it again
 * before each Collect. The skill helpers index SkillsDictionary directly, so an unknown key throws
 * KeyNotFoundException.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class DailyRewardType : ScriptableObject
{
    public string ID = null;
    public Action OnCollected = null;
    public abstract void Collect(string inReward, int inAmount, int inMultiplier, DailyRewardContent rewardPanel);

    public abstract bool CheckIsValidReward(string inReward);

    public abstract Sprite GetIcon(string inReward);

    public abstract string GetName(string inReward);

    public virtual Color GetColor()
    {
        Color color = new Color();
        return color;
    }

    public virtual bool IsSkillUnlocked(string inReward)
    {
        return true;
    }

    public virtual Skill GetSkill(string inReward)
    {
        return null;
    }

    public virtual bool CanGetTokens(string inReward)
    {
        return true;
    }
	
    protected void Collected()
    {
        if (OnCollected != null)
        {
            OnCollected();
            OnCollected = null;
        }
    }
    
    /// <summary>
    /// Adds the tokens and shows them on the reward panel. If the skill still reports locked after
    /// that, its ID is recorded as bought, and then the completion callback fires.
    /// </summary>
    protected void CollectSkill(string inReward, int inAmount, DailyRewardContent rewardPanel)
    {
        GameData.Instance.addTokens(inReward, inAmount);
        rewardPanel.ShowCollectionReward(GameData.Instance.getSkills().SkillsDictionary[inReward],
            "+" + inAmount.ToString());
        
        if (GameData.Instance.getSkills().SkillsDictionary[inReward].IsLocked())
        {
            GameData.Instance.AddBoughtSkillId(inReward);
        }
		
        Collected();
    }
	
    protected bool CheckIsSkillUnlocked(string inReward)
    {
        return GameData.Instance.getSkills().SkillsDictionary[inReward].IsLocked() == false;
    }
	
    protected bool CheckCanGetTokens(string inReward)
    {
        return GameData.Instance.getSkills().SkillsDictionary[inReward].AreAllTokensFound() == false;
    }

}
