using UnityEngine;

/// <summary>
/// Spawns enemies from the enemy pools around its object while active: one every spawnInterval
/// seconds, taking the kinds of enemies in turn, at spawnRadius from its centre. With
/// enemiesToSpawn above 0 it stops after that many, and its progress is the share of them killed;
/// with 0 it spawns for as long as it is active.
/// </summary>
public class EnemySpawner : MonoBehaviour
{
    public EnemyIds[] enemies;
    public int enemiesToSpawn;
    public float spawnInterval = 1f;
    public float spawnRadius;

    private bool _active;
    private float _timeToSpawn;
    private int _nextEnemy;
    private int _spawnedCount;
    private int _killedCount;

    public void setActive(bool active)
    {
        _active = active;
    }

    public bool isActive()
    {
        return _active;
    }

    /// <summary>True once every enemy of a counted wave was spawned and none of them is alive.</summary>
    public bool areAllEnemiesKilled()
    {
        return enemiesToSpawn > 0 && _spawnedCount >= enemiesToSpawn && _killedCount >= _spawnedCount;
    }

    /// <summary>The share of the counted wave killed, from 0 to 1.</summary>
    public float getProgress()
    {
        return enemiesToSpawn > 0 ? Mathf.Min((float)_killedCount / enemiesToSpawn, 1f) : 0f;
    }

    // Counted at each spawned enemy's death. A death calls the copy's callbacks once and drops them;
    // HealthHandler.reset keeps them, so a copy put back alive that another spawner takes again
    // still reports its death to this one.
    private void onEnemyDeath()
    {
        _killedCount++;
    }

    void Update()
    {
        if (!_active || enemies == null || enemies.Length == 0 || (enemiesToSpawn > 0 && _spawnedCount >= enemiesToSpawn))
        {
            return;
        }
        _timeToSpawn -= Time.deltaTime;
        if (_timeToSpawn > 0f)
        {
            return;
        }
        _timeToSpawn = spawnInterval;
        EnemyIds enemyId = enemies[_nextEnemy % enemies.Length];
        GameObject enemy = EnemyConfig.getFromPool(enemyId);
        if (enemy == null)
        {
            return;
        }
        _nextEnemy++;
        Vector3 direction = Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.up) * Vector3.forward;
        enemy.transform.position = transform.position + direction * spawnRadius;
        _spawnedCount++;
        enemy.GetComponent<HealthHandler>().addOnDeathCallback(onEnemyDeath);
        GameData.Instance.IncreaseEnemySpawnCount();
    }
}
