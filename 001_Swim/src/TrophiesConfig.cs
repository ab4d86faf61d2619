using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's trophies (Resources/Config/Trophies): each trophy's id, target, conditions and tier,
/// which a new player's record starts with, and the rewards claiming a trophy of each tier gives.
/// </summary>
public class TrophiesConfig : ScriptableObject
{
    public TrophiesCollection Trophies = new TrophiesCollection();
    public List<CollectionsReward> CollectionsRewards = new List<CollectionsReward>();
}
