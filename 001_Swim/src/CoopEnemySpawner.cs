/*
 * Spawns waves of pooled enemies around its own position for the co-op event. Update starts a wave
 * when the interval has passed, no wave coroutine is running, and the alive count plus one wave
 * stays within the limit. The wave coroutine waits, finds ground points on a ring with getSpawns,
 * then spawns one enemy per point, making the first one elite on the last wave when spawnElite is
 * set. Each enemy gets scaled health and damage, a death callback that lowers the alive count, and
 * the co-op generator as its chase target. Start calls initialize, which leaves the spawner
 * inactive until startSpawner is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoopEnemySpawner : MonoBehaviour
{
    /**
     * Spawns in waves and spawns enemies to pool in waves taken from Spawner but modified
     * to be used in CooP event
     */

    [TooltipAttribute("Definition of enemy types that can be spawned")]
    public List<CoopEventLevelConfig.CoopEnemyConfig> enemiesSpawnTable;

    [TooltipAttribute("If true, Elite enemy will be spawned in last wave")]
    public bool spawnElite;

    [TooltipAttribute("ENEMY_NONE for random elite")]
    public CoopEventLevelConfig.CoopEnemyConfig eliteEnemy;

    [TooltipAttribute("Disable spawning collectibles (coins, gems)")]
    public bool disableCollectibles;

    public GameObject capsulePrefab;
    
    [TooltipAttribute("How many wave unlock spawners")]
    public int waveBlocked;

    // Number of current spawned waves
    private int _currentWave;

    /// <summary>
    /// When this is negative, numberOfWaves - 1 is below every wave index, so with spawnElite set
    /// the first spawn of every wave goes through the elite path.
    /// </summary>
    [TooltipAttribute("Number of Waves (-1 for Infinity waves)")]
    public int numberOfWaves = -1;

    [TooltipAttribute("Number of enemies spawned in one wave")]
    public int numberOfEnemiesPerWave = 3;

    [TooltipAttribute("Time interval between waves")]
    public float waveInterval = 7f;

    [TooltipAttribute("After reaching this limit, spawner will not spawn new enemies")]
    
    public int spawnedEnemiesLimit = 6;

    [TooltipAttribute("Minimum distance of spawned enemy from origin")]
    public float spawnMinDistance = 3.0f;

    [TooltipAttribute("Maximum distance of spawned enemy from origin")]
    public float spawnMaxDistance = 5.0f;
    private bool _active;
    private float _nextWaveTime;
    private int _currentEnemyCount;        // Current number of alive enemies
    private int _spawnedEnemyCount;     // Number of enemies spawned by spawner
    private int _failedSpawnCount;      // Number of wave enemies that can't be spawned cuz of missing enemy or ground
    private bool _isSpawnEnemiesCoroutineRunning;
    private int _terrainLayer;
    private int _colliderPlayerOnlyLayer;
    private float _enemyMaxColliderRadius;
    private GameObject _capsule;
    
    /// <summary>
    /// The layer indices are looked up once here; getSpawns accepts ground hits only on these two
    /// layers.
    /// </summary>
    void Start()
    {
        _terrainLayer = LayerMask.NameToLayer("TerrainPlane");
        _colliderPlayerOnlyLayer = LayerMask.NameToLayer("ColliderPlayerOnly");
        initialize();
    }
    
    /// <summary>
    /// Makes sure a pool exists for every spawn table enemy and for a configured elite, so that
    /// getFromPool can return instances later; pools that already exist are left as they are.
    /// </summary>
    private void initializePool()
    {
        for (int i = 0; i < enemiesSpawnTable.Count; ++i)
        {
            EnemySpecs specs = EnemyConfig.getSpecs(enemiesSpawnTable[i].enemyId);
            if (!EnemyConfig.PoolExists(specs))
            {
                EnemyConfig.AddNewElementsToPool(specs);
            }
        }
        
        if (eliteEnemy != null && eliteEnemy.enemyId != EnemyIds.ENEMY_NONE)
        {
            EnemySpecs specs = EnemyConfig.getSpecs(eliteEnemy.enemyId);
            if (!EnemyConfig.PoolExists(specs))
            {
                EnemyConfig.AddNewElementsToPool(specs);
            }
        }
    }

    /// <summary>
    /// Replaces any earlier capsule with a fresh inactive child instance; spawnWave turns it on
    /// when the first wave starts.
    /// </summary>
    private void initializeCapsule()
    {
        if (_capsule)
        {
            Destroy(_capsule);
        }

        if (capsulePrefab)
        {
            _capsule = Instantiate(capsulePrefab, transform);
            _capsule.SetActive(false);
        }
        else
        {
            _capsule = null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!_active)
        {
            return;
        }
        if (numberOfWaves < 0 || _currentWave < numberOfWaves)
        {
            // Only one wave coroutine runs at a time, and with a limit of 6 and 3 enemies per
            // wave, a new wave starts only while 3 or fewer enemies are alive.
            if (!_isSpawnEnemiesCoroutineRunning && Time.time >= _nextWaveTime &&
                _currentEnemyCount + numberOfEnemiesPerWave <= spawnedEnemiesLimit)
            {
                // The interval counts from the start of a wave, not its end, and the wave counter
                // goes up at once, while the coroutine runs with the index from before the
                // increment.
                _nextWaveTime = Time.time + waveInterval;
                spawnWave();
                _currentWave++;
            }
        }
    }

    /// <summary>
    /// Walks around origin starting at angle 0, dropping a sphere of the collider radius from 20
    /// units above each candidate point. A hit on an accepted layer becomes a spawn point at height
    /// 0, and the angle then advances far enough that neighbouring points are two radii apart. A
    /// miss turns the angle 10 degrees; after a full turn the ring widens. The loop continues until
    /// it has numberOfEnemiesPerWave points.
    /// </summary>
    private List<Vector3> getSpawns(Vector3 origin, float distance, float maxColliderRadius, int currentWave)
    {
        List<Vector3> spawns = new List<Vector3>();
        
        float angle = 0.0f;
        float angleInc = 0.0f;
        float distanceInc = 0.5f;
        
        while (spawns.Count < numberOfEnemiesPerWave)
        {
            float colliderRadius = maxColliderRadius;
            // The elite slot uses 2.5 times the radius, which is 2.75 for the default 1.1; the
            // distance is pushed out only if that radius exceeds it.
            if (spawnElite && spawns.Count == 0 && currentWave >= numberOfWaves - 1)
            {
                colliderRadius *= 2.5f; //bigger elite collider for more safety
                if (colliderRadius > distance)
                {
                    distance = colliderRadius;
                }
            }

            Vector3 position = origin + Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward * distance + Vector3.up * 20f;
            RaycastHit hit;
            if (Physics.SphereCast(position, colliderRadius, Vector3.down, out hit))
            {
                if (hit.collider.gameObject.layer == _terrainLayer || hit.collider.gameObject.layer == _colliderPlayerOnlyLayer)
                {
                    Vector3 spawn = hit.point;
                    spawn.y = 0;
                    spawns.Add(spawn);

                    if (colliderRadius > distanceInc)
                    {
                        distanceInc = colliderRadius;
                    }

                    // Law of cosines for a chord of 2r: with r = 1.1 and d = 3 this is acos(1 -
                    // 4.84/18), about 43 degrees. A radius larger than the distance makes the
                    // argument drop below -1 and gives NaN, which ends the loop with fewer points.
                    angleInc = Mathf.Acos(1 - (colliderRadius + colliderRadius) * (colliderRadius + colliderRadius) 
                                          / (2.0f * distance * distance))  * 57.29578f; //angleInc by line theorem, 57.29578f = 180/pi
                    
                    if (float.IsNaN(angleInc))
                    {
                        Debug.LogError("getSpawns(): angleInc = NaN");
                        break;
                    }

                    angle += angleInc;
                    continue;
                }
            }

            // No ground found. Try increasing distance only in the direction the angle has reached
            angle += 10.0f;
            // The wrap stops one step short of 360 degrees so that the last point does not overlap
            // the first. The ring then grows by twice the largest radius used, and the increment
            // falls back to the plain radius.
            if (angle >= (360.0f - angleInc)) // first spawned element may be not at 0 deg but some other value by angleInc
            {
                angle = 0.0f;
                distance += 2 * distanceInc;
                distanceInc = maxColliderRadius;
            }
        }

        return spawns;
    }

    private System.Collections.IEnumerator spawnEnemies(int currentWave)
    {
        // The flag stays set through the one-second wait and every spawn, which keeps Update from
        // starting another wave meanwhile.
        _isSpawnEnemiesCoroutineRunning = true;

        yield return CoroutineUtils.General.WaitFor1000Ms;

        List<Vector3> spawns = getSpawns(gameObject.transform.position, spawnMinDistance, _enemyMaxColliderRadius, currentWave);

        for (int i = 0; i < numberOfEnemiesPerWave; i++)
        {
            // If fewer points were found, the remaining enemies of the wave are skipped and are
            // added to neither the spawned nor the failed count.
            if (spawns.Count <= i)
            {
                break;
            }

            if (spawnElite && i == 0 && currentWave >= numberOfWaves - 1)
            {
                CoopEventLevelConfig.CoopEnemyConfig enemy = eliteEnemy != null && eliteEnemy.enemyId != EnemyIds.ENEMY_NONE ?
                    eliteEnemy : getRandomEnemyFromSpawnTable();
                spawnEnemyAt(enemy, spawns[i], true);
            }
            else
            {
                CoopEventLevelConfig.CoopEnemyConfig enemy = getRandomEnemyFromSpawnTable();
                spawnEnemyAt(enemy, spawns[i], false);
            }
            
           // Spawns within a wave are spread 50 ms apart.
           yield return CoroutineUtils.General.WaitFor50Ms;
        }

        _isSpawnEnemiesCoroutineRunning = false;
    }

    private void spawnWave()
    {
        if (_capsule)
        {
            _capsule.SetActive(true);
        }
        StartCoroutine(spawnEnemies(_currentWave));
    }

    private void onEnemyDeath()
    {
        _currentEnemyCount--;
    }
    
    private void spawnEnemyAt(CoopEventLevelConfig.CoopEnemyConfig enemy, Vector3 spawnPosition, bool spawnElite)
    {
        // A missing config or an empty pool counts as a failed spawn, so spawner progress still
        // advances for that slot.
        if (enemy == null)
        {
            _failedSpawnCount++;
            return;
        }
        
        GameObject obj = EnemyConfig.getFromPool(enemy.enemyId); 
        if (obj == null)
        {
            _failedSpawnCount++;
            return;
        }
        obj.transform.position = spawnPosition;
        HealthHandler hh = obj.GetComponent<HealthHandler>();
        hh.addOnDeathCallback(onEnemyDeath);
        
        AIHandler aiHandler = obj.GetComponent<AIHandler>();
        aiHandler.spawnEffect = PoolIds.POOLED_UNNASSIGNED;

        // Health is the initial value times the multiplier, truncated: 150 × 1.5 gives 225.
        hh.setMaxHealth((int) (hh.getInitialHealth() * enemy.healthMultiplier));
        // The damage multiplier is applied on top of whatever modifier the pooled object already
        // has.
        obj.GetComponent<AttackHandler>().dmgModifier *= enemy.damageMultiplier;
        
        if (spawnElite)
        {
            // The fallback enemy is a plain config, with no elite actions.
            CoopEventLevelConfig.CoopElite coopElite = enemy as CoopEventLevelConfig.CoopElite;

            // add Elite uber (colour modulation)
            obj.AddComponent<EliteEnemyHandler>();

            // Only an elite config with actions gets a BossBehaviour, and it receives one action
            // picked at random.
            if (coopElite != null && coopElite.eliteActions.Count > 0)
            {
                BossBehaviour bb = obj.AddComponent<BossBehaviour>() as BossBehaviour;
                int idx = Random.Range(0, coopElite.eliteActions.Count);
                bb.BossFightConfig = ScriptableObject.CreateInstance(typeof(BossFightConfig)) as BossFightConfig;
                bb.BossFightConfig.ActionContainers.Add(coopElite.eliteActions[idx]);
            }
            
            // After one use, eliteEnemy no longer has a valid ID, so a later elite spawn takes a
            // random enemy.
            eliteEnemy = new CoopEventLevelConfig.CoopElite(enemy) { enemyId = EnemyIds.ENEMY_NONE }; // elite can be spawned once, further elites will take random enemies
        }
        
        // disable spawning collectibles (coins, gems)
        if (disableCollectibles)
        {
            // Every CollectibleSource on the enemy has its drop chance set to zero.
            CollectibleSource[] cs = obj.GetComponents<CollectibleSource>();
            foreach (CollectibleSource c in cs)
            {
                c.dropChance = 0.0f;
            }
        }
    
        StartCoroutine(setTarget(obj));

        GameData.Instance.IncreaseEnemySpawnCount();
        _spawnedEnemyCount++;
        _currentEnemyCount++;
    }

    /// <summary>
    /// After 100 ms, the chase target is set to the generator and chasing is enabled again every
    /// 0.1 s for two seconds, so any change made to them within that window is overwritten.
    /// </summary>
    protected virtual System.Collections.IEnumerator setTarget(GameObject enemy)
    {
        yield return CoroutineUtils.General.WaitFor100Ms;
        float endTime = Time.time + 2f;
        GameObject targetEnemy = CoopEventController.Instance.generator;
        var WFS = new WaitForSeconds(0.1f);
        while (Time.time < endTime)
        {
            var chase = enemy.GetComponent<TargetChaseHandler>();
            if ((bool)chase)
            {
                chase.setTarget(targetEnemy);
                chase.enabled = true;
            }
            yield return WFS;
        }
    }
    
    /// Return random enemy defined by spawn table. Selection is weighted,
    /// hence one object can have higher spawn probability than other objects
    /// in the spawn table.
    /// @return selected enemy or null if no objects are defined.
    private CoopEventLevelConfig.CoopEnemyConfig getRandomEnemyFromSpawnTable()
    {
        // Returns null when the table is empty, so spawnEnemyAt counts that slot as failed.
        if (enemiesSpawnTable.Count == 0)
        {
            return null;
        }
        
        float weightSum = 0.0f;
        for (int i = 0; i < enemiesSpawnTable.Count; ++i)
        {
            weightSum += enemiesSpawnTable[i].weight;
        }
        
        // With weights 1 and 3 the sum is 4: a roll of 0.8 picks the first entry, and a roll of
        // 2.5 passes threshold 1 and picks the second.
        float roll = weightSum * Random.value;
        float threshold = 0f;
        for (int i = 0; i < enemiesSpawnTable.Count; ++i)
        {
            threshold += enemiesSpawnTable[i].weight;
            if (roll <= threshold)
            {
                return enemiesSpawnTable[i];
            }
        }
        
        return null;
    }
    
    private System.Collections.IEnumerator startSpawnerCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        startSpawner();
    }

    /// <summary>
    /// The order is pools, then capsule, then counters; reset leaves the spawner inactive.
    /// </summary>
    public void initialize()
    {
        initializePool();
        initializeCapsule();
        reset();
    }

    public void reset()
    {
        // With the next wave time set to now, the first wave begins on the first Update after
        // startSpawner.
        _nextWaveTime = Time.time;
        _currentWave = 0;
        _currentEnemyCount = 0;
        _spawnedEnemyCount = 0;
        _failedSpawnCount = 0;
        _active = false;
        _isSpawnEnemiesCoroutineRunning = false;
        // Spawn spacing always uses this fixed radius rather than one measured from the enemies.
        _enemyMaxColliderRadius = 1.1f;
    }

    public void startSpawner()
    {
        _active = true;
    }

    public void startSpawner(float delay)
    {
        // Activation happens after the delay through a coroutine, so stopping or disabling this
        // object before then affects whether it ever starts.
        StartCoroutine(startSpawnerCoroutine(delay));
    }

    public void stopSpawner()
    {
        _active = false;
    }

    public bool isActive()
    {
        return _active;
    }

    public float getSpawnerProgress()
    {
        // Counts spawned and failed slots against the planned total: with 3 waves of 3, 4 spawned
        // and 1 failed give 5/9, about 0.56. Infinite or zero waves always give 0.
        return numberOfWaves > 0
            ? (_spawnedEnemyCount + _failedSpawnCount) / (float) (numberOfWaves * numberOfEnemiesPerWave)
            : 0;
    }

    // worse progress then spawner cuz we only count alive enemies, spawner counts spawned enemies with additional
    public float getKillEnemyProgress()
    {
        // Alive enemies are subtracted: 4 spawned, 1 failed and 2 still alive give 3/9, about
        // 0.33.
        return numberOfWaves > 0
            ? (_spawnedEnemyCount + _failedSpawnCount - _currentEnemyCount) / 
              (float) (numberOfWaves * numberOfEnemiesPerWave)
            : 0;
    }
}
