using System;
using UnityEngine;

/// <summary>
/// The skills a player (or a ghost) carries into a session and their values at its levels.
/// </summary>
public class PlayerSkillsData : MonoBehaviour
{
    /// <summary>The ghost slot whose skills the next spawned player takes; -1 for the local player.</summary>
    public static int playerID = -1;

    // The ghost whose skills this player carries; null for the local player.
    private SessionPlayerGhostData _ghostData;

    void Awake()
    {
        // Read once: the spawner sets playerID only around the Instantiate that runs this Awake.
        if (playerID >= 0)
        {
            _ghostData = GameData.Instance.getSessionsGhostData().Find(x => x.index == playerID);
        }
    }

    /// <summary>
    /// A ghost has the skills it was generated with; the local player has each skill that is
    /// unlocked and fits the class it plays.
    /// </summary>
    public bool HaveSkill(string id)
    {
        if (_ghostData != null)
        {
            return _ghostData.ghostSkills.Exists(x => x.skillId == id);
        }
        return GameData.Instance.getSkills().SkillsDictionary[id].IsUnlockedAndClassEquipped();
    }

    /// <summary>The value of the skill's first upgrade at the carrier's level.</summary>
    public float getSkillValue(string id)
    {
        return getSkillValue(id, 0, null);
    }

    /// <summary>
    /// The value the upgrade (the skill's first one when null) has at the carrier's level of the
    /// skill plus levelOffset, clamped to the levels the skill has.
    /// </summary>
    public float getSkillValue(string id, int levelOffset, SkillUpgradeType upgradeType)
    {
        Skill skill = GameData.Instance.getSkills().SkillsDictionary[id];
        Skill.Upgrade upgrade = upgradeType == null ? (skill.Upgrades.Count > 0 ? skill.Upgrades[0] : null) : skill.Upgrades.Find(x => x.type == upgradeType);
        if (upgrade == null)
        {
            throw new ArgumentException("Skill " + id + " has no upgrade of type " + (upgradeType ? upgradeType.name : "any"));
        }
        int level = Mathf.Clamp(getSkillLevel(id) + levelOffset, 0, upgrade.valuesPerLevel.Count - 1);
        return upgrade.valuesPerLevel[level];
    }

    /// <summary>The skill of the class the carrier plays (the card limited to that class).</summary>
    public Skill GetPlayerClassSkill()
    {
        EPlayerClassType playerClass = _ghostData != null ? _ghostData.playerClass : (EPlayerClassType)GameData.Instance.GetPioneerClassEquipped();
        return GameData.Instance.getSkills().PlayerClassSkills.Find(x => x.LimitedToClass == playerClass);
    }

    // The zero-based level the carrier has of the skill.
    private int getSkillLevel(string id)
    {
        if (_ghostData != null)
        {
            GhostSkill ghostSkill = _ghostData.ghostSkills.Find(x => x.skillId == id);
            return ghostSkill != null ? ghostSkill.skillLevel : 0;
        }
        return GameData.Instance.getSkillLevel(id);
    }
}
