using System;

/// <summary>
/// One kind of enemy a horde wave spawns.
/// </summary>
[Serializable]
public class EnemySpawnConfig
{
}
