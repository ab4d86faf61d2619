using System;

/// <summary>
/// One kind of enemy a horde wave spawns, and its weight in the wave's random pick: with weights
/// 1 and 3, the second kind comes three times as often as the first.
/// </summary>
[Serializable]
public class EnemySpawnConfig
{
    public EnemyIds enemyId;
    public float weight = 1;
}
