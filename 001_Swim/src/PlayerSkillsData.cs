using System;
using System.Collections.Generic;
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
    // The coop teammates whose skills this carrier shares (PlayerController.GiveSkillsToOtherTeammates).
    private readonly List<PlayerSkillsData> _teammates = new List<PlayerSkillsData>();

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
    /// unlocked and fits the class it plays. Either also has the skills its coop teammates gave it.
    /// </summary>
    public bool HaveSkill(string id)
    {
        return ownsSkill(id) || _teammates.Exists(x => x.ownsSkill(id));
    }

    /// <summary>Shares the teammate's own skills with this carrier, at the teammate's levels.</summary>
    public void takeSkillsOf(PlayerSkillsData teammate)
    {
        if (teammate != this && !_teammates.Contains(teammate))
        {
            _teammates.Add(teammate);
        }
    }

    private bool ownsSkill(string id)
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

    // The zero-based level the carrier has of the skill: a skill it only has from teammates is at the
    // highest level they have it.
    private int getSkillLevel(string id)
    {
        if (!ownsSkill(id) && HaveSkill(id))
        {
            int level = 0;
            _teammates.FindAll(x => x.ownsSkill(id)).ForEach(x => level = Mathf.Max(level, x.getOwnSkillLevel(id)));
            return level;
        }
        return getOwnSkillLevel(id);
    }

    private int getOwnSkillLevel(string id)
    {
        if (_ghostData != null)
        {
            GhostSkill ghostSkill = _ghostData.ghostSkills.Find(x => x.skillId == id);
            return ghostSkill != null ? ghostSkill.skillLevel : 0;
        }
        return GameData.Instance.getSkillLevel(id);
    }
}
