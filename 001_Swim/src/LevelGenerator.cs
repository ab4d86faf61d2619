using System.Collections.Generic;
using UnityEngine;

/// <summary>Builds the level; holds its spawn points, each taken once by LevelController.</summary>
public class LevelGenerator : MonoBehaviour
{
    public List<PlayerSpawnPoint> _spawns = new List<PlayerSpawnPoint>();
}
