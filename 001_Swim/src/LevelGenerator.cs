using System.Collections.Generic;
using UnityEngine;

/// <summary>Builds the level; holds its spawn points, each taken once by LevelController.</summary>
public class LevelGenerator : MonoBehaviour
{
    public List<PlayerSpawnPoint> _spawns = new List<PlayerSpawnPoint>();
    /// <summary>The size of one piece of the level, the unit of getSpawns' distances.</summary>
    public float pieceSize;

    /// <summary>
    /// The positions of the level's spawn points that lie between minPieces and maxPieces level
    /// pieces away from the player.
    /// </summary>
    public List<Vector3> getSpawns(int minPieces, int maxPieces)
    {
        Vector3 playerPosition = LevelController.Instance.player.transform.position;
        List<Vector3> result = new List<Vector3>();
        foreach (PlayerSpawnPoint spawn in _spawns)
        {
            float pieces = Vector3.Distance(spawn.transform.position, playerPosition) / pieceSize;
            if (pieces >= minPieces && pieces <= maxPieces)
            {
                result.Add(spawn.transform.position);
            }
        }
        return result;
    }
}
