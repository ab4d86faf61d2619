using System;
using UnityEngine;

/// <summary>
/// The skills a player (or a ghost) carries into a session and their values at its levels.
/// </summary>
public class PlayerSkillsData : MonoBehaviour
{
    /// <summary>The ghost slot whose skills the next spawned player takes; -1 for the local player.</summary>
    public static int playerID = -1;

    public bool HaveSkill(string id)
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }

    public float getSkillValue(string id)
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }

    public float getSkillValue(string id, int levelOffset, SkillUpgradeType upgradeType)
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }

    public Skill GetPlayerClassSkill()
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }
}
