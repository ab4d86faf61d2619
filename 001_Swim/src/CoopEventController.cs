/*
 * Runs a cooperative wave-defence mode in which players protect a generator while enemy spawners
 * and turrets are scaled wave by wave. Start loads the level config, applies remote overrides,
 * builds spawners and turrets, and fills the rewards bar; Update then drives a preparation
 * countdown, and each time the countdown timer reaches zero it starts the next wave through
 * InitializeWave. waveCount is the shared state: it is -1 during preparation and afterwards counts
 * completed waves, which also decides the rewards paid in FillEndRewards. EndMode freezes
 * everything once the generator's health reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class CoopEventController : MonoBehaviour
{
    public GameObject ReviveCirclePrefab;

    private CoopEventObjectiveHandler objectiveHandler;
    private LevelController levelController;
    private HealthHandler playerHealthHandler;
    private HealthHandler generatorHealthHandler;

    private CoopEventLevelConfig levelConfig;
    private LiveEventTimer liveEventTimer;
    private LiveEvent currentLiveEvent;

    public CoopMainCanvas coopMainCanvas;
    [HideInInspector] public GameObject generator;

    /// <summary>
    /// -1 means the preparation countdown is still running; from the first wave on, it equals the
    /// zero-based index of the running wave.
    /// </summary>
    private int waveCount = -1;
    /// <summary>
    /// Index into levelConfig.waves, clamped to the last entry, so waves past the configured list
    /// reuse the final one.
    /// </summary>
    private int curentWave = -1;
    private bool coopEnded = false;

    public int GetWaveCount()
    {
        return waveCount;
    }

    /// <summary>
    /// Timer ticks per second, so one tick is 0.01 s.
    /// </summary>
    private const int TIMER_UPDATE_RATE = 100;
    private float _timerUpdateTime;
    /// <summary>
    /// Remaining ticks, held only in encoded form; every read and write goes through decodeTimer
    /// and encodeTimer.
    /// </summary>
    private long _timerFrameCount;
    public CoopEnemySpawner hordeSpawnerPrefab;
    private CoopEnemySpawner[] enemySpawners;

    private static CoopEventController _instance;
    /// <summary>
    /// Falls back to a scene search when Awake has not yet run for the instance being asked for.
    /// </summary>
    public static CoopEventController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<CoopEventController>();
            }
            return _instance;
        }
    }

    private FullScreenCountDownHandler countDownHandler;

    private List<PlayerController> players = new List<PlayerController>();

    [System.Serializable]
    public class CoopReward
    {
        public RewardType rewardType;
        public TokenCurrencyChest chest;
        public int amount;
        public int rankingPoints;
    }

    private CoopReward[] rewards;
    private EndlesRewardsBar rewardsBar;
    private float initTimeValue;

    public LiveEventsInGameHelper liveEventsInGameHelper;

    public List<TurretShootingHandler> turretShootingHandlers;
    private List<HealthHandler> turretHealthHandlers;

    /// <summary>
    /// The turret lists are created here, before Start, because PlayerSpawn iterates
    /// turretShootingHandlers and is hooked up in this method.
    /// </summary>
    private void Awake()
    {
        _instance = this;
        turretShootingHandlers = new List<TurretShootingHandler>();
        turretHealthHandlers = new List<HealthHandler>();

        LevelController.Instance.PlayerSpawnCallback += PlayerSpawn;
    }

    private void OnDestroy()
    {
        _instance = null;
    }

    /// <summary>
    /// Writes remote values into levelConfig, so it must run before InitializeLevel and the first
    /// InitializeWave read it.
    /// </summary>
    private void overrideConfigFromSWRVE()
    {
        if( currentLiveEvent == null || currentLiveEvent.configSWRVE == string.Empty )
        {
            return;
        }

        levelConfig.lastWaveModifierHealth = SWRVE.GetResourceAttribute<float>( currentLiveEvent.configSWRVE, "LastWaveHealthMultiplier", levelConfig.lastWaveModifierHealth );
        levelConfig.lastWaveModifierDamage = SWRVE.GetResourceAttribute<float>( currentLiveEvent.configSWRVE, "LastWaveDamageMultiplier", levelConfig.lastWaveModifierDamage );

        levelConfig.lastWaveHealthMultiplierTurret = SWRVE.GetResourceAttribute<float>( currentLiveEvent.configSWRVE, "LastWaveHealthMultiplierTurret", levelConfig.lastWaveHealthMultiplierTurret );
        levelConfig.lastWaveDamageMultiplierTurret = SWRVE.GetResourceAttribute<float>( currentLiveEvent.configSWRVE, "LastWaveDamageMultiplierTurret", levelConfig.lastWaveDamageMultiplierTurret );

        // Each wave reads an array named "Wave_" plus its index, holding damage, health, turret
        // damage and turret health multipliers and then the enemy limit per spawner. Arrays with
        // fewer than five entries leave that wave unchanged. Each field is parsed on its own, so a
        // field that fails to parse keeps the configured value.
        for( int i = 0; i < levelConfig.waves.Count; i++ )
        {
            string[] data = SWRVE.GetResourceAttributeArray<string>( currentLiveEvent.configSWRVE, "Wave_" + i, new string[0] );
            if( data.Length < 5 )
            {
                continue;
            }

            float tempData = 0;
            int tempData2 = 0;

            // InvariantCulture makes "1.5" parse the same on devices whose locale uses a comma as
            // decimal separator.
            if( float.TryParse( data[0], NumberStyles.Float, CultureInfo.InvariantCulture, out tempData ) )
            {
                levelConfig.waves[i].damageMultiplier = tempData;
            }

            if( float.TryParse( data[1], NumberStyles.Float, CultureInfo.InvariantCulture, out tempData ) )
            {
                levelConfig.waves[i].healthMultiplier = tempData;
            }

            if( float.TryParse( data[2], NumberStyles.Float, CultureInfo.InvariantCulture, out tempData ) )
            {
                levelConfig.waves[i].damageMultiplierTurret = tempData;
            }

            if( float.TryParse( data[3], NumberStyles.Float, CultureInfo.InvariantCulture, out tempData ) )
            {
                levelConfig.waves[i].healthMultiplierTurret = tempData;
            }

            if( int.TryParse( data[4], out tempData2 ) )
            {
                levelConfig.waves[i].enemiesLimitPerSpawner = tempData2;

                // Keeps a subwave within the new limit; for example, limit 8 with 10 enemies per
                // subwave lowers the subwave to 8.
                if( levelConfig.waves[i].numberOfEnemiesPerSubwave > levelConfig.waves[i].enemiesLimitPerSpawner )
                {
                    levelConfig.waves[i].numberOfEnemiesPerSubwave = levelConfig.waves[i].enemiesLimitPerSpawner;
                }
            }
        }
    }

    void Start()
    {
        // Order matters: the config has to be overridden before the level is built, and rewardsBar
        // must be assigned before FixRewards adds to it.
        levelController = LevelController.Instance;
        objectiveHandler = GetComponent<CoopEventObjectiveHandler>();
        liveEventTimer = FindObjectOfType<LiveEventTimer>( );

        playerHealthHandler = levelController.player.GetComponent<HealthHandler>();
        levelConfig = (CoopEventLevelConfig)GameData.Instance.getEventLevelConfig();
        currentLiveEvent = GameData.Instance.getSessionLiveEvent();

        overrideConfigFromSWRVE();

        generator = GameObject.FindGameObjectWithTag("CoopGenerator");
        if (generator != null)
        {
            generatorHealthHandler = generator.GetComponent<HealthHandler>();
            objectiveHandler.generator = generator;
            objectiveHandler.transform.position = generator.transform.position;
            MissionController.Instance.OnObjectivesStatusChanged();
        }

        // The level's normal enemy spawner is switched off so that only the coop spawners created
        // in InitializeLevel produce enemies.
        levelController.GetComponent<EnemySpawner>().enabled = false;
        MissionController.Instance.ObjectivesTracker.SetActive(false);

        GameObject liveEventHelper = GameObject.FindGameObjectWithTag("LiveEventsHelper");
        liveEventsInGameHelper = liveEventHelper.GetComponent<LiveEventsInGameHelper>();
        coopMainCanvas = liveEventsInGameHelper.coopMainCanvas;

        generatorHealthHandler.healthbar = coopMainCanvas.generatorHealthBarImage;
        generatorHealthHandler.healthBarRoot = coopMainCanvas.generatorHealthBarObject;
        // The generator bar stays hidden during preparation; Update shows it when the first wave
        // starts.
        generatorHealthHandler.healthBarRoot.SetActive(false);

        // Seven seconds of preparation lets updatePrepareForWaveStatus play its countdown from
        // second 3 down to 0.
        SetTime(7); //7 SEC FIRST TIME
        coopEnded = false;

        InitializeLevel();
        levelController.player.GetComponent<PlayerController>().setShowingEndResults(false);

        rewardsBar = liveEventsInGameHelper.endlesRewardsBar;
        FixRewards();
        getCoutdownHandler();
    }

    private void getCoutdownHandler()
    {
        countDownHandler = liveEventsInGameHelper.coopFullScreenCountDownHandler;
    }

    public bool IsPreparationTime()
    {
        return waveCount == -1;
    }

    /// <summary>
    /// Stops the mode for good: coopEnded makes Update return early, and every level object,
    /// spawner and player component that could still act is disabled before the results screen
    /// appears one second later.
    /// </summary>
    public void EndMode()
    {
        levelController.player.GetComponent<HealthHandler>().SetGodMode(true, "CoopEventController.EndMode", -1);
        levelController.player.GetComponent<PlayerController>().disablePlayer();

        levelController.liveEventResultsScreen.DisableVictoryPanel();
        StartCoroutine(levelController.liveEventResultsScreen.showDelayedResults(true, 1f));

        coopEnded = true;
        List<ObjectInfo> objects = LevelInfo.Instance.getObjects();
        for (int i = 0; i < objects.Count; ++i)
        {
            objects[i].healthHandler.enabled = false;
            if (objects[i].attackHandler != null)
            {
                objects[i].attackHandler.enabled = false;
            }
            if (objects[i].aiHandler != null)
            {
                objects[i].aiHandler.enabled = false;
            }
            if (objects[i].obj.GetComponent<TargetChaseHandler>() != null)
            {
                objects[i].obj.GetComponent<TargetChaseHandler>().enabled = false;
            }
        }

        for (int i = 0; i < enemySpawners.Length; i++)
        {
            enemySpawners[i].gameObject.SetActive( false );
        }

        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].gameObject.GetComponent<GhostAI>() != null)
            {
                players[i].gameObject.GetComponent<GhostAI>().enabled = false;
            }
            if (players[i].gameObject.GetComponent<PlayerController>() != null)
            {
                players[i].gameObject.GetComponent<PlayerController>().enabled = false;
            }
            if (players[i].gameObject.GetComponent<GhostMovementHandler>() != null)
            {
                players[i].gameObject.GetComponent<GhostMovementHandler>().enabled = false;
            }
            if (players[i].gameObject.GetComponent<UnityStandardAssets.Characters.ThirdPerson.ThirdPersonCharacter>() != null)
            {
                players[i].gameObject.GetComponent<UnityStandardAssets.Characters.ThirdPerson.ThirdPersonCharacter>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Order per frame: the timer ticks first, so the preparation display, the rewards bar and the
    /// wave switch all see the same remaining time.
    /// </summary>
    void Update()
    {
        if (coopEnded)
        {
            return;
        }

        UpdateTimer();

        if (waveCount == -1)
        {
            updatePrepareForWaveStatus();
        }

        if (waveCount >= 0)
        {
            // The bar fills as the wave runs out; with initTimeValue 60 and 15 s left it shows
            // 0.75.
            rewardsBar.setProgress(1f - GetTime() / initTimeValue);
        }

        // When the countdown expires, waveCount goes from -1 to 0 after preparation, or on to the
        // next wave, and InitializeWave resets the timer to that wave's duration.
        if (GetTime() <= 0)
        {
            if (waveCount == -1)
            {
                generatorHealthHandler.enabled = true;
                generatorHealthHandler.healthBarRoot.SetActive(true);
            }

            waveCount++;
            InitializeWave(waveCount);          
        }

        if (waveCount >= 0)
        {
            liveEventTimer.updateTimer( );
        }

        // The revive screen is activated only when it is not already showing, so it is not
        // re-enabled on every frame while the player stays dead.
        if (waveCount >= 0 && playerHealthHandler.isDead() && !coopMainCanvas.coopRevivieScreen.isActiveAndEnabled)
        {
            coopMainCanvas.coopRevivieScreen.gameObject.SetActive(true);
        }     

        if (waveCount >= 0 && generatorHealthHandler.getHealth() <= 0)
        {
            EndMode();
        }
    }

    /// <summary>
    /// The tick count is truncated: 7 s becomes 700 ticks, and 2.345 s becomes 234.
    /// </summary>
    private void SetTime( float inTime )
    {
        initTimeValue = inTime;

        _timerUpdateTime = 0;
        _timerFrameCount = encodeTimer( (long)(inTime * TIMER_UPDATE_RATE) );
    }

    public float GetTime()
    {
        return decodeTimer( _timerFrameCount ) / (float)TIMER_UPDATE_RATE;
    }

    /// <summary>
    /// decodeTimer undoes this. XOR with the shifted term leaves the low 16 bits of the result
    /// equal to the low 16 bits of x XOR 0xC0DE, and those are exactly what decodeTimer shifts back
    /// in.
    /// </summary>
    private long encodeTimer( long x )
    {
        return ( x ^ 0xDEADC0DE ) ^ ( ( ( x ^ 0xC0DE ) & 0xFFFF ) << 16 );
    }

    private long decodeTimer( long x )
    {
        return x ^ ( ( x & 0xFFFF ) << 16 ) ^ 0xDEADC0DE;
    }

    /// <summary>
    /// Accumulates frame time and removes one tick per 0.01 s. A 0.033 s frame removes 3 ticks and
    /// carries 0.003 s to the next frame, so the countdown does not drift with frame rate.
    /// </summary>
    public void UpdateTimer()
    {
        _timerUpdateTime += Time.deltaTime;
        while( _timerUpdateTime >= 1f / TIMER_UPDATE_RATE )
        {
            _timerUpdateTime -= 1f / TIMER_UPDATE_RATE;
            _timerFrameCount = encodeTimer( decodeTimer( _timerFrameCount ) - 1 );
        }
    }

    /// <summary>
    /// One coop spawner is created per configured spawner position, with config x/y mapped to world
    /// x/z at ground height. One turret is created per configured turret, and its shooting and
    /// health handlers are stored at the same index so InitializeWave can pair them.
    /// </summary>
    void InitializeLevel()
    {
        enemySpawners = new CoopEnemySpawner[levelConfig.spawners.Count];
        for (int i = 0; i < levelConfig.spawners.Count; i++)
        {
            CoopEnemySpawner spawner = Instantiate(hordeSpawnerPrefab, transform);
            Vector2 position = levelConfig.spawners[i].spawnerPosition;
            spawner.transform.position = new Vector3(position.x, 0, position.y);
            spawner.waveBlocked = levelConfig.spawners[i].waveBlocked;
            enemySpawners[i] = spawner;
        }

        for (int i = 0; i < levelConfig.turrets.Length; i++)
        {
            GameObject turret = Instantiate(levelConfig.turrets[i].turretPrefab, transform);
            turret.transform.position = new Vector3(levelConfig.turrets[i].spawnerPosition.x, 0, levelConfig.turrets[i].spawnerPosition.y);
            TurretShootingHandler shootingHandler = turret.GetComponent<TurretShootingHandler>();
            turretShootingHandlers.Add( shootingHandler );
            turretHealthHandlers.Add(turret.GetComponent<HealthHandler>());
        }

        levelController.GetComponent<EnemySpawner>().enabled = false;
    }

    IEnumerator ShowRewardWithDelay(RewardType rewardType, int amount, TokenCurrencyChest chest, float delay)
    {
        yield return new WaitForSeconds(delay);

        liveEventsInGameHelper.waveClearedPanelHandlerSmall.SetReward(rewardType, amount, chest, false, string.Empty);
    }

    /// <summary>
    /// Starting wave N pays the reward for wave N-1, whose index is clamped to the last reward.
    /// With 5 rewards, starting wave 3 pays rewards[2], and starting wave 9 pays rewards[4] again.
    /// </summary>
    void InitializeWave(int waveNumber)
    {
        if (waveNumber > 0)
        {
            int crtRewardIndex = Mathf.Min(rewards.Length - 1, waveNumber - 1);
            rewardsBar.RewardGiven();
            StartCoroutine(ShowRewardWithDelay(rewards[crtRewardIndex].rewardType, rewards[crtRewardIndex].amount, rewards[crtRewardIndex].chest, 0.5f));
        }

        curentWave = Mathf.Min(waveNumber, levelConfig.waves.Count - 1);
        int spawnElites = levelConfig.waves[curentWave].elites.Count;
        SetTime(levelConfig.waves[curentWave].time);

        ShowNewWave(waveNumber);
       
        for (int i = 0; i < enemySpawners.Length; i++)
        {
            enemySpawners[i].stopSpawner();
        }

        // Each enemy config is rebuilt with the copy constructor, so the wave multipliers are
        // applied to new objects and not to the entries stored in levelConfig.
        List<CoopEventLevelConfig.CoopEnemyConfig> waveParams = new List<CoopEventLevelConfig.CoopEnemyConfig>(levelConfig.waves[curentWave].enemySpawnConfig);
        List<CoopEventLevelConfig.CoopEnemyConfig> waveParamsTemp = new List<CoopEventLevelConfig.CoopEnemyConfig>();
        for (int i = 0; i < waveParams.Count; i++)
        {
            CoopEventLevelConfig.CoopEnemyConfig newParams = new CoopEventLevelConfig.CoopEnemyConfig(waveParams[i]);
            waveParamsTemp.Add(newParams);
            waveParamsTemp[i].damageMultiplier = waveParamsTemp[i].damageMultiplier * levelConfig.waves[curentWave].damageMultiplier;
            waveParamsTemp[i].healthMultiplier = waveParamsTemp[i].healthMultiplier * levelConfig.waves[curentWave].healthMultiplier;
        }
        // Past the last configured wave, the bonus grows linearly. With 10 waves, wave 12 uses
        // wave 9's data plus three times the last-wave modifiers.
        if(waveNumber > curentWave)
        {
            for (int i = 0; i < waveParamsTemp.Count; i++)
            {
                waveParamsTemp[i].damageMultiplier += levelConfig.lastWaveModifierDamage * (waveNumber - curentWave);
                waveParamsTemp[i].healthMultiplier += levelConfig.lastWaveModifierHealth * (waveNumber - curentWave);
            }
        }

        // Picks a random spawner. If it is already active or still blocked for this wave, it scans
        // forward cyclically for a free one. If no free spawner is found, the scan ends on the
        // spawner just before the random start, and that one is configured.
        for (int i = 0; i < levelConfig.activeSpawners; i++)
        {
            int currentSpawnerId = Random.Range(0, enemySpawners.Length);
            if(enemySpawners[currentSpawnerId].isActive() || enemySpawners[currentSpawnerId].waveBlocked > waveCount)
            {
                for (int j = 1; j < enemySpawners.Length; j++)
                {
                    currentSpawnerId++;
                    if(currentSpawnerId >= enemySpawners.Length)
                    {
                        currentSpawnerId = 0;
                    }
                    if(!enemySpawners[currentSpawnerId].isActive() && enemySpawners[currentSpawnerId].waveBlocked <= waveCount)
                    {
                        break;
                    }
                }
            }
            enemySpawners[currentSpawnerId].numberOfWaves = levelConfig.waves[curentWave].numberOfSubwaves;
            enemySpawners[currentSpawnerId].numberOfEnemiesPerWave = levelConfig.waves[curentWave].numberOfEnemiesPerSubwave;
            enemySpawners[currentSpawnerId].spawnedEnemiesLimit = levelConfig.waves[curentWave].enemiesLimitPerSpawner;
            enemySpawners[currentSpawnerId].waveInterval = levelConfig.waves[curentWave].subwaveInterval;
            enemySpawners[currentSpawnerId].enemiesSpawnTable = waveParamsTemp;
            // Elites are handed out from the end of the list. With 2 elites and 3 active spawners,
            // the first spawner gets elites[1], the second elites[0], and the third none with a
            // null eliteEnemy.
            enemySpawners[currentSpawnerId].spawnElite = spawnElites-- > 0;
            enemySpawners[currentSpawnerId].eliteEnemy = spawnElites >= 0 ? levelConfig.waves[curentWave].elites[spawnElites] : null;
            enemySpawners[currentSpawnerId].capsulePrefab = levelConfig.spawners[currentSpawnerId].capsulePrefab;
            enemySpawners[currentSpawnerId].initialize();
            enemySpawners[currentSpawnerId].startSpawner();
        }

        // Beyond the configured waves, the fixed last-wave turret values are used and are not
        // scaled by how far past the list the wave is.
        float damageMultiplierTurret = levelConfig.waves[curentWave].damageMultiplierTurret;
        float healthMultiplierTurret = levelConfig.waves[curentWave].healthMultiplierTurret;
        if (waveNumber > curentWave)
        {
            damageMultiplierTurret = levelConfig.lastWaveDamageMultiplierTurret;
            healthMultiplierTurret = levelConfig.lastWaveHealthMultiplierTurret;
        }
        // The multipliers add on top of each turret's current value, so turret strength
        // accumulates across waves; 0.1 per wave gives +0.3 after three waves.
        for (int i = 0; i < turretShootingHandlers.Count; ++i)
        {
            turretShootingHandlers[i].SetCustomDamageMultiplier(turretShootingHandlers[i].GetCustomDamagerMultiplier() + damageMultiplierTurret);
            turretHealthHandlers[i].SetCustomHealthMultiplier(turretHealthHandlers[i].GetCustomHealthMultiplier() + healthMultiplierTurret);
        }
    }

    /// <summary>
    /// Builds one reward per wave, at least as many as the event lists. Waves below the stored
    /// progress for this tournament pay rank points; later waves pay the event reward, clamped to
    /// the last entry. With progress 3 and 5 event rewards, indices 0 to 2 pay rank points and 3 to
    /// 4 pay event rewards.
    /// </summary>
    public void FixRewards()
    {
        int waveProgress = GameData.Instance.getLiveEventProgress(currentLiveEvent.tournamentId);
        rewards = new CoopReward[Mathf.Max(waveProgress, currentLiveEvent.rewards.Count)];

        for (int i = 0; i < rewards.Length; i++)
        {
            rewards[i] = new CoopReward();
            if (waveProgress > i)
            {
                rewards[i].rewardType = RewardType.REWARD_RANKPOINTS;
                rewards[i].amount = currentLiveEvent.rankPointsRewards[Mathf.Min(i, currentLiveEvent.rankPointsRewards.Count - 1)];
            }
            else
            {
                rewards[i].rewardType = currentLiveEvent.rewards[Mathf.Min(i, currentLiveEvent.rewards.Count - 1)].rewardType;
                rewards[i].amount = currentLiveEvent.rewards[Mathf.Min(i, currentLiveEvent.rewards.Count - 1)].amount;
                rewards[i].chest = null;
            }
            rewards[i].rankingPoints = currentLiveEvent.rankPointsRewards[Mathf.Min(i, currentLiveEvent.rankPointsRewards.Count - 1)];

            rewardsBar.AddReward(rewards[i].rewardType, rewards[i].amount, rewards[i].chest, rewards[i].rankingPoints);
        }

        rewardsBar.InitializePanel();
    }
    /// <summary>
    /// Called through LevelController's spawn callback. The skill bonus applies only to turrets
    /// already in turretShootingHandlers; a skill value of 20 adds 0.2 to each turret's damage
    /// multiplier.
    /// </summary>
    public void PlayerSpawn(PlayerController inPlayerController)
    {
        players.Add(inPlayerController);
        Instantiate(ReviveCirclePrefab, inPlayerController.transform);
        liveEventsInGameHelper.CoopTeamPanel[0].AddPlayer(inPlayerController.GetComponent<HealthHandler>());
        inPlayerController.objectiveIndicator.enabled = false;

        PioneerSkills skill = GameData.Instance.getSkills();
        PlayerSkillsData playerStrongholdSkillData = inPlayerController.GetComponent<PlayerSkillsData>();
        for (int i = 0; i < turretShootingHandlers.Count; ++i)
        {
            if (playerStrongholdSkillData.HaveSkill(skill.PassiveStronghold.Id))
            {
                float amount = turretShootingHandlers[i].GetCustomDamagerMultiplier();
                amount += playerStrongholdSkillData.getSkillValue(skill.PassiveStronghold.Id, 0, null) / 100f;
                turretShootingHandlers[i].SetCustomDamageMultiplier(amount);
            }
        }
    }


    /// <summary>
    /// Starts at 999, a value no countdown second can match, so the first second reached always
    /// triggers.
    /// </summary>
    private int lastCountDownSecond = 999;
    /// <summary>
    /// Truncating the time to whole seconds and comparing it with lastCountDownSecond plays each
    /// step once. Seconds 5 and 4 only update the tracker. Second 3 shows the objective, with
    /// spaces turned into line breaks. Seconds 2, 1 and 0 show "3", "2" and "1" with matching
    /// sounds.
    /// </summary>
    private void updatePrepareForWaveStatus()
    {
        string textStatus = Localizer.text("DEFEND_OUTPOST");
        objectiveHandler.setStatusText(textStatus);

        if (countDownHandler != null)
        {
            float countTime = GetTime();
            int seconds = (int)countTime;
            if (seconds <= 5 && seconds != lastCountDownSecond)
            {
                if (seconds <= 2)
                {
                    countDownHandler.SetStartScale(2.0f);
                    countDownHandler.SetStandardScale(1f);
                    countDownHandler.SetEndScale(1f);
                    countDownHandler.AnimateCounter((seconds + 1).ToString());

                    if (seconds == 2)
                        AudioManager.Instance.playSound(SoundIds.SOUND_HORDE_COUNT_3);
                    else if (seconds == 1)
                        AudioManager.Instance.playSound(SoundIds.SOUND_HORDE_COUNT_2);
                    else if (seconds == 0)
                        AudioManager.Instance.playSound(SoundIds.SOUND_HORDE_COUNT_1);
                }
                else if (seconds == 3)
                {
                    countDownHandler.SetStartScale(1.5f);
                    countDownHandler.SetStandardScale(0.75f);
                    countDownHandler.SetEndScale(0.75f);
                    string objective = Localizer.text("DEFEND_OBJECTIVE");
                    objective = objective.Replace(" ", "\n");
                    countDownHandler.AnimateCounter(objective);
                    AudioManager.Instance.playSound(SoundIds.SOUND_BOSS_RESULTS_PANEL_SHOW);
                }
                lastCountDownSecond = seconds;
            }
        }
    }

    /// <summary>
    /// The parameter hides the field of the same name; the text shows it one-based, so wave index 0
    /// appears as wave 1.
    /// </summary>
    void ShowNewWave(int waveCount)
    {
        countDownHandler.SetStartScale(1.5f);
        countDownHandler.SetStandardScale(0.75f);
        countDownHandler.SetEndScale(0.75f);
        countDownHandler.AnimateCounter(string.Format(Localizer.text("HORDE_MODE_WAVE_X"), waveCount + 1));
        AudioManager.Instance.playSound(SoundIds.SOUND_BOSS_RESULTS_PANEL_SHOW);
    }

    /// <summary>
    /// A successful end with fewer than 5 waves sets waveCount to 11, so FillEndRewards pays 11
    /// waves of rewards, with later indices clamped to the last reward.
    /// </summary>
    public void DebugEndCoop(bool success)
    {
        if(success && waveCount < 5 )
        {
            waveCount = 11;
        }

        EndMode();
    }

    /// <summary>
    /// Rewards are summed only for completed waves, 0 to waveCount-1; losing during wave index 2
    /// pays waves 0 and 1. The dictionary maps each reward type to its slot in earnedRewards, which
    /// merges duplicates while keeping first-seen order. For example, Coins 10, Gems 1 and Coins 20
    /// become Coins 30 and Gems 1. The merged entries never set a chest.
    /// </summary>
    public void FillEndRewards( RewardProgressBar rewardProgressBar )
    {
        rewardProgressBar.clearRewards();

        List<CoopReward> earnedRewards = new List<CoopReward>( );
        Dictionary<RewardType, int> rewardDictionary = new Dictionary<RewardType, int>();
        for ( int w = 0; w < waveCount; w++ )
        {
            int crtRewardIndex = Mathf.Min( rewards.Length - 1, w );
            if (!rewardDictionary.ContainsKey(rewards[crtRewardIndex].rewardType))
            {
                rewardDictionary.Add( rewards[crtRewardIndex].rewardType, earnedRewards.Count );
                earnedRewards.Add(new CoopReward());
                earnedRewards[earnedRewards.Count - 1].rewardType = rewards[crtRewardIndex].rewardType;
            }
            earnedRewards[rewardDictionary[rewards[crtRewardIndex].rewardType]].amount += rewards[crtRewardIndex].amount;
            earnedRewards[rewardDictionary[rewards[crtRewardIndex].rewardType]].rankingPoints += rewards[crtRewardIndex].rankingPoints;
        }

        rewardProgressBar.SetRewardsList();
        for ( int p = 0; p < earnedRewards.Count; p++ )
        {
            rewardProgressBar.addReward( earnedRewards[p].rewardType, earnedRewards[p].amount, earnedRewards[p].chest, earnedRewards[p].rankingPoints );
        }
        rewardProgressBar.gameObject.SetActive(true);
        rewardProgressBar.setProgress(1f);
    }
}
