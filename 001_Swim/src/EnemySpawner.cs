using System.Collections.Generic;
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
    private List<GameObject> _spawned = new List<GameObject>();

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
        return enemiesToSpawn > 0 && _spawned.Count >= enemiesToSpawn && getKilledCount() >= _spawned.Count;
    }

    /// <summary>The share of the counted wave killed, from 0 to 1.</summary>
    public float getProgress()
    {
        return enemiesToSpawn > 0 ? Mathf.Min((float)getKilledCount() / enemiesToSpawn, 1f) : 0f;
    }

    // An enemy is killed once it is dead, or back in its pool (inactive) or destroyed.
    private int getKilledCount()
    {
        int killed = 0;
        foreach (GameObject enemy in _spawned)
        {
            HealthHandler health = enemy ? enemy.GetComponent<HealthHandler>() : null;
            if (enemy == null || !enemy.activeSelf || (health != null && health.isDead()))
            {
                killed++;
            }
        }
        return killed;
    }

    void Update()
    {
        if (!_active || enemies == null || enemies.Length == 0 || (enemiesToSpawn > 0 && _spawned.Count >= enemiesToSpawn))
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
        _spawned.Add(enemy);
        GameData.Instance.IncreaseEnemySpawnCount();
    }
}
