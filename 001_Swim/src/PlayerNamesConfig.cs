using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The names given to computer-played opponents and teammates (ghosts) when no leaderboard names
/// are at hand.
/// </summary>
public class PlayerNamesConfig : ScriptableObject
{
    public List<string> names = new List<string>();
}
