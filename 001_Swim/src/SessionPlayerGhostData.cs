using System;
using System.Collections.Generic;

/// <summary>
/// A ghost (bot) player of a live-event session: who it is, its weapon and its skills.
/// </summary>
[Serializable]
public class SessionPlayerGhostData
{
    public string name;
    public int level;
    public EPlayerClassType playerClass;
    public WeaponIds weaponId;
    /// <summary>The ghost's team; -1 lets the ghost pick one when it spawns.</summary>
    public int teamID;
    /// <summary>The ghost's player slot for its skills data; -1 when it has none.</summary>
    public int index = -1;
    public List<GhostSkill> ghostSkills;

    public SessionPlayerGhostData(string ghostName, int ghostLevel, EPlayerClassType ghostClass, WeaponIds ghostWeaponId, int ghostTeamID)
    {
        name = ghostName;
        level = ghostLevel;
        playerClass = ghostClass;
        weaponId = ghostWeaponId;
        teamID = ghostTeamID;
        ghostSkills = new List<GhostSkill>();
    }
}
