using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a horde live event from its HordeLevelConfig. Each wave starts after its break time; every
/// spawner of the map then sends the wave's subwaves, subwaveInterval seconds apart, each of
/// numberOfEnemiesPerSubwave enemies picked from the wave's enemy table (the wave's elites lead
/// the spawners' last subwaves), as long as the spawner's living enemies stay within
/// enemiesLimitPerSpawner. A wave is cleared when all its enemies are spawned and dead. The horde
/// time runs from the first wave's start: clearing the last wave wins with that time, the
/// player's death fails the run.
/// </summary>
public class HordeModeController : MonoBehaviour
{
    private static HordeModeController instance;
    public static HordeModeController Instance { get { return instance; } }

    /// <summary>The turret placed at each of the map's turret positions, set by the scene.</summary>
    public GameObject turretPrefab;
    /// <summary>The results screen the run ends on, set by the scene.</summary>
    public HordeResultsScreen resultsScreen;
    /// <summary>Distance from a spawner at which its enemies appear.</summary>
    public float spawnRadius = 3f;
    /// <summary>Seconds between the player's death and the failure screen.</summary>
    public float failureDelay = 2f;

    private class Spawner
    {
        public Transform transform;
        public int subwavesSpawned;
        public float nextSubwaveTime;
        public List<GameObject> enemies = new List<GameObject>();
    }

    private HordeLevelConfig _levelConfig;
    private HordeModeObjectiveHandler _objectiveHandler;
    private HealthHandler _playerHealthHandler;
    private List<Spawner> _spawners = new List<Spawner>();
    private int _currentWave;
    private int _wavesCleared;
    private int _elitesSpawned;
    private bool _waveRunning;
    private float _breakTimeLeft;
    private bool _started;
    private bool _ended;
    private float _hordeTime;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    void Start()
    {
        _levelConfig = (HordeLevelConfig)GameData.Instance.getEventLevelConfig();
        _objectiveHandler = GetComponent<HordeModeObjectiveHandler>();
        _playerHealthHandler = LevelController.Instance.player.GetComponent<HealthHandler>();

        // Only the horde's spawners create enemies.
        LevelController.Instance.GetComponent<EnemySpawner>().enabled = false;

        for (int i = 0; i < _levelConfig.spawners.Count; i++)
        {
            Vector2 position = _levelConfig.spawners[i].spawnerPosition;
            Spawner spawner = new Spawner();
            spawner.transform = new GameObject("HordeSpawner" + i).transform;
            spawner.transform.SetParent(transform, false);
            spawner.transform.position = new Vector3(position.x, 0, position.y);
            if (_levelConfig.spawners[i].capsulePrefab)
            {
                Instantiate(_levelConfig.spawners[i].capsulePrefab, spawner.transform);
            }
            _spawners.Add(spawner);
        }

        for (int i = 0; i < _levelConfig.turretsPosition.Count; i++)
        {
            GameObject turret = Instantiate(turretPrefab, transform);
            turret.transform.position = new Vector3(_levelConfig.turretsPosition[i].x, 0, _levelConfig.turretsPosition[i].y);
        }

        _currentWave = 0;
        _breakTimeLeft = _levelConfig.waves[0].waveBreakTime;
    }

    void preparePool(EnemyIds enemyId)
    {
        EnemySpecs specs = EnemyConfig.getSpecs(enemyId);
        if (!EnemyConfig.PoolExists(specs))
        {
            EnemyConfig.AddNewElementsToPool(specs);
        }
    }

    void Update()
    {
        if (_ended)
        {
            return;
        }
        if (_playerHealthHandler.isDead())
        {
            endHorde(false);
            return;
        }
        if (_started)
        {
            _hordeTime += Time.deltaTime;
        }

        if (!_waveRunning)
        {
            _breakTimeLeft -= Time.deltaTime;
            if (_breakTimeLeft <= 0)
            {
                startWave();
            }
            return;
        }

        HordeLevelConfig.HordeWaveConfig wave = _levelConfig.waves[_currentWave];
        bool waveSpawned = true;
        foreach (Spawner spawner in _spawners)
        {
            spawner.enemies.RemoveAll(isKilled);
            if (spawner.subwavesSpawned < wave.numberOfSubwaves)
            {
                waveSpawned = false;
                if (Time.time >= spawner.nextSubwaveTime && spawner.enemies.Count + wave.numberOfEnemiesPerSubwave <= wave.enemiesLimitPerSpawner)
                {
                    spawnSubwave(spawner, wave);
                }
            }
            else if (spawner.enemies.Count > 0)
            {
                waveSpawned = false;
            }
        }

        if (waveSpawned)
        {
            waveCleared();
        }
    }

    void startWave()
    {
        // Live events get no enemy pools from the level, so each wave's enemies get theirs here.
        HordeLevelConfig.HordeWaveConfig wave = _levelConfig.waves[_currentWave];
        foreach (EnemySpawnConfig enemy in wave.enemySpawnConfig)
        {
            preparePool(enemy.enemyId);
        }
        if (wave.elites != null)
        {
            foreach (HordeLevelConfig.HordeElite elite in wave.elites)
            {
                preparePool(elite.eliteEnemyId);
            }
        }

        _started = true;
        _waveRunning = true;
        _elitesSpawned = 0;
        foreach (Spawner spawner in _spawners)
        {
            spawner.subwavesSpawned = 0;
            spawner.nextSubwaveTime = Time.time;
        }
        if (_objectiveHandler)
        {
            _objectiveHandler.setStatusText(string.Format(Localizer.text("HORDE_MODE_WAVE_X"), _currentWave + 1));
        }
    }

    void waveCleared()
    {
        _waveRunning = false;
        _wavesCleared++;
        if (_objectiveHandler)
        {
            _objectiveHandler.SetProgress((float)_wavesCleared / _levelConfig.waves.Count);
        }
        if (_wavesCleared >= _levelConfig.waves.Count)
        {
            endHorde(true);
            return;
        }
        _currentWave++;
        _breakTimeLeft = _levelConfig.waves[_currentWave].waveBreakTime;
    }

    static bool isKilled(GameObject enemy)
    {
        // Killed once dead, back in its pool (inactive) or destroyed.
        if (enemy == null || !enemy.activeSelf)
        {
            return true;
        }
        HealthHandler health = enemy.GetComponent<HealthHandler>();
        return health != null && health.isDead();
    }

    void spawnSubwave(Spawner spawner, HordeLevelConfig.HordeWaveConfig wave)
    {
        spawner.subwavesSpawned++;
        spawner.nextSubwaveTime = Time.time + wave.subwaveInterval;
        bool lastSubwave = spawner.subwavesSpawned == wave.numberOfSubwaves;
        float angle = UnityEngine.Random.Range(0f, 360f);
        for (int i = 0; i < wave.numberOfEnemiesPerSubwave; i++)
        {
            Vector3 position = spawner.transform.position + Quaternion.AngleAxis(angle + 360f * i / wave.numberOfEnemiesPerSubwave, Vector3.up) * Vector3.forward * spawnRadius;
            HordeLevelConfig.HordeElite elite = null;
            if (lastSubwave && i == 0 && wave.elites != null && _elitesSpawned < wave.elites.Count)
            {
                elite = wave.elites[_elitesSpawned++];
            }
            GameObject enemy = elite != null ? spawnElite(elite, position) : spawnEnemy(getRandomEnemy(wave), position);
            if (enemy == null)
            {
                continue;
            }
            HealthHandler health = enemy.GetComponent<HealthHandler>();
            if (health != null)
            {
                health.setMaxHealth((int)(health.getInitialHealth() * wave.healthMultiplier));
            }
            AttackHandler attack = enemy.GetComponent<AttackHandler>();
            if (attack != null)
            {
                attack.dmgModifier = wave.damageMultiplier;
            }
            spawner.enemies.Add(enemy);
        }
    }

    GameObject spawnEnemy(EnemySpawnConfig enemyConfig, Vector3 position)
    {
        if (enemyConfig == null)
        {
            return null;
        }
        GameObject enemy = EnemyConfig.getFromPool(enemyConfig.enemyId);
        if (enemy == null)
        {
            return null;
        }
        enemy.transform.position = position;
        GameData.Instance.IncreaseEnemySpawnCount();
        return enemy;
    }

    GameObject spawnElite(HordeLevelConfig.HordeElite elite, Vector3 position)
    {
        EnemySpawnConfig eliteConfig = new EnemySpawnConfig();
        eliteConfig.enemyId = elite.eliteEnemyId;
        GameObject enemy = spawnEnemy(eliteConfig, position);
        if (enemy == null)
        {
            return null;
        }
        if (!enemy.GetComponent<EliteEnemyHandler>())
        {
            enemy.AddComponent<EliteEnemyHandler>();
        }
        if (elite.eliteActions != null && elite.eliteActions.Count > 0)
        {
            BossBehaviour behaviour = enemy.GetComponent<BossBehaviour>() ?? enemy.AddComponent<BossBehaviour>();
            behaviour.BossFightConfig = ScriptableObject.CreateInstance<BossFightConfig>();
            behaviour.BossFightConfig.ActionContainers.Add(elite.eliteActions[UnityEngine.Random.Range(0, elite.eliteActions.Count)]);
        }
        return enemy;
    }

    /// <summary>A weighted random pick from the wave's enemy table; null when the table is empty.</summary>
    static EnemySpawnConfig getRandomEnemy(HordeLevelConfig.HordeWaveConfig wave)
    {
        float weightSum = 0;
        foreach (EnemySpawnConfig enemy in wave.enemySpawnConfig)
        {
            weightSum += enemy.weight;
        }
        float roll = weightSum * UnityEngine.Random.value;
        float threshold = 0;
        foreach (EnemySpawnConfig enemy in wave.enemySpawnConfig)
        {
            threshold += enemy.weight;
            if (roll <= threshold)
            {
                return enemy;
            }
        }
        return wave.enemySpawnConfig.Count > 0 ? wave.enemySpawnConfig[wave.enemySpawnConfig.Count - 1] : null;
    }

    void endHorde(bool success)
    {
        _ended = true;
        _waveRunning = false;
        LevelController.Instance.player.GetComponent<PlayerController>().disablePlayer();
        if (success)
        {
            resultsScreen.showResults(true);
        }
        else
        {
            StartCoroutine(showFailure());
        }
    }

    IEnumerator showFailure()
    {
        yield return new WaitForSeconds(failureDelay);
        resultsScreen.showResults(false);
    }

    /// <summary>Seconds since the first wave started, stopped when the run ends.</summary>
    public float getHordeTime()
    {
        return _hordeTime;
    }

    public string getHordeTimeString()
    {
        return getHordeTimeString(getHordeTime());
    }

    /// <summary>The time as minutes, seconds and hundredths, e.g. 83.05 s as "01:23.05".</summary>
    public string getHordeTimeString(float time)
    {
        int hundredths = (int)(time * 100);
        return string.Format("{0:00}:{1:00}.{2:00}", hundredths / 6000, hundredths / 100 % 60, hundredths % 100);
    }

    /// <summary>
    /// Ends the run at once (the debugendgame command): completed clears every wave and wins,
    /// otherwise the run fails.
    /// </summary>
    public void debugEndHorde(bool completed)
    {
        if (_ended)
        {
            return;
        }
        if (completed)
        {
            _wavesCleared = _levelConfig.waves.Count;
        }
        endHorde(completed);
    }

    /// <summary>
    /// Fills the bar with the event's rewards, one per wave with its rank points, and sets its
    /// progress to the share of the waves cleared in this run.
    /// </summary>
    public void initializeRewards(RewardProgressBar rewardProgressBar)
    {
        LiveEvent liveEvent = GameData.Instance.getSessionLiveEvent();
        rewardProgressBar.clearRewards();
        for (int i = 0; i < liveEvent.rewards.Count; i++)
        {
            LiveEventReward reward = liveEvent.rewards[i];
            TokenCurrencyChest chest = reward.chestName == string.Empty ? null : Resources.Load<TokenCurrencyChest>("Config/TokenCurrencyChests/" + reward.chestName);
            rewardProgressBar.addReward(reward.rewardType, reward.amount, chest, liveEvent.rankPointsRewards[i]);
        }
        rewardProgressBar.setProgress((float)_wavesCleared / _levelConfig.waves.Count);
    }
}
