using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every skill of the game, with the skills and upgrade kinds that code names directly, and the
/// category values that tell weapons, gear and passives apart.
/// </summary>
public class PioneerSkills : ScriptableObject
{
    public List<Skill> Skills = new List<Skill>();
    // The card of each pioneer class (its LimitedToClass is the class).
    public List<Skill> PlayerClassSkills = new List<Skill>();

    // Categories (Skill.Category)
    public string WeaponSkill;
    public string ActiveSkill;
    public string PassiveSkill;

    // Upgrade kinds
    public SkillUpgradeType DamageIncreaseUpgrade;
    public SkillUpgradeType RadiusIncreaseUpgrade;
    public SkillUpgradeType DurationIncreaseUpgrade;
    public SkillUpgradeType FreezeDurationUpgrade;
    public SkillUpgradeType HealIncreaseUpgrade;
    public SkillUpgradeType ArmourIncreaseUpgrade;
    public SkillUpgradeType DecreaseItemsCooldownUpgrade;

    // Skills named in code
    public Skill RobotSkillStandard;
    public Skill Charge;
    public Skill HealthPack;
    public Skill Stimpack;
    public Skill PassiveStronghold;
    public Skill PassiveFortified;
    public Skill PassiveTechnician;
    public Skill PassiveDecreaseItemsCooldownStandard;
    public Skill PassiveDecreaseItemsCooldownLight;
    public Skill PassiveDecreaseItemsCooldownHeavy;

    private Dictionary<string, Skill> _skillsDictionary;
    private Dictionary<string, Skill> _skillAssociatedSpecsIdDictionary;

    /// <summary>The skills by Id.</summary>
    public Dictionary<string, Skill> SkillsDictionary
    {
        get
        {
            if (_skillsDictionary == null)
            {
                _skillsDictionary = new Dictionary<string, Skill>();
                foreach (Skill skill in Skills)
                {
                    _skillsDictionary[skill.Id] = skill;
                }
            }
            return _skillsDictionary;
        }
    }

    /// <summary>The skills by the id of the specs they upgrade (weapon or item specs).</summary>
    public Dictionary<string, Skill> SkillAssociatedSpecsIdDictionary
    {
        get
        {
            if (_skillAssociatedSpecsIdDictionary == null)
            {
                _skillAssociatedSpecsIdDictionary = new Dictionary<string, Skill>();
                foreach (Skill skill in Skills)
                {
                    if (!string.IsNullOrEmpty(skill.AssociatedSpecsId))
                    {
                        _skillAssociatedSpecsIdDictionary[skill.AssociatedSpecsId] = skill;
                    }
                }
            }
            return _skillAssociatedSpecsIdDictionary;
        }
    }

    // Skills named by the objectives
    public Skill PassiveFasterObjectiveCompletion;
    public Skill RobotSkillLight;

    // The heavy class's robot skill, shown with its robot in the reward panel.
    public Skill RobotSkillHeavy;
}
