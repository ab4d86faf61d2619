using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The XP each player level takes (Resources/Config/PlayerExperience): the first entry is what
/// rising from level 1 to 2 takes, the next from 2 to 3, and so on; every level past the table
/// takes as much as its last entry.
/// </summary>
public class PlayerExperienceConfig : ScriptableObject
{
    public List<int> ExperienceToLevel;
}
