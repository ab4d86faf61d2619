using UnityEngine;

/// <summary>A spot of the level where something of its type spawns.</summary>
public class PlayerSpawnPoint : MonoBehaviour
{
    public SpawnType type;
}
