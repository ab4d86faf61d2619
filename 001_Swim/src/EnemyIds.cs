/// <summary>
/// Enemy kinds. The values are continuous from 0: each one is the index of its entry in the enemy
/// list (Resources/Config/Lists/EnemySpecs.json).
/// </summary>
public enum EnemyIds
{
    ENEMY_NONE,
    ENEMY_SPIDER_JUNGLE,
    ENEMY_SPIDER_DESERT,
    ENEMY_SPIDER_ICE
}
