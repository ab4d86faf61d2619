/*
 * Runs one gameplay level: when it starts it places the player and ghost beacons on spawn points,
 * fills the skill slots, builds the object pools and starts the clock, and when it ends it shows
 * results and records progress, analytics and achievements. Start does its one-time setup once,
 * and the order of its steps matters because each spawn position is removed from its list once it
 * is used. gameRunning and Time.timeScale are changed together by the start, pause, resume and end
 * paths. endGame is the single entry to the end sequence: it schedules displayEndResults, and the
 * EndResultsAlreadyActivated flag keeps a second call from scheduling it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using VGAppsFlyer;

public class LevelController : MonoBehaviour
{
    /// <summary>
    /// Hidden at setup and used for normal levels; live event sessions use liveEventResultsScreen
    /// instead.
    /// </summary>
    public ResultsScreenHandler resultsScreen;
    public LiveEventResultsScreen liveEventResultsScreen;
    public RewardProgressBar rewardProgressbar;
    public PopupHandler popupScreen;
    public GameObject tutorialMessageBox;
    public Camera uiCamera;
    public Camera mainCamera;
    public GameObject lowHPVignetteEffect;
    /// <summary>
    /// Set to true by StartGame and resumeGame, and to false by pauseGame, endGame and
    /// displayEndResults; OnApplicationPause only acts while it is true.
    /// </summary>
    [HideInInspector]
    public bool gameRunning = false;

    public GameObject player;
    public GameObject PlayerRobot;
    public PlayerBeacon playerBeacon;
    public GameObject ghostBeaconPrefab;
    public PauseScreenHandler pauseScreen;

    public GameObject skillSlotsBase;
    private SkillSlot[] _skillSlots;

    public HealthBarElement healthBarPrefab;
    public DurationElement durationElement;

    public CrystalsGameplayHandler crystalsCounter;
    public CurrencyGameplayHandler hcCounter;

    /// <summary>
    /// Pushed to shaders as the global _ATTENUATE value during the one-time setup in Start.
    /// </summary>
    private const float _meshRendererAttenuate = 180f;
    private const float _meshRendererRadius = 225f;

    protected HealthHandler _playerHealthHandler;

    /// <summary>
    /// Filled by setPlayerGodMode with the god-mode state from just before each change.
    /// </summary>
    private bool _playerGodModePreviousState;

    /// <summary>
    /// Players added through registerPlayer, without duplicates; in coop they are asked to share
    /// skills once every expected player has spawned.
    /// </summary>
    private List<GameObject> _players = new List<GameObject>();
    /// <summary>
    /// Pushed to shaders as the global _ShadowDir value.
    /// </summary>
    private readonly Vector3 _meshRendererShadowDirection = new Vector3(0, -1, 1);

    private EnemySpawner _enemySpawner;
    private bool _initDone = false;

    //Spawn points
    private List<Vector3> _playerSpawns;

    private static LevelController _instance;
    /// <summary>
    /// Looks up the scene's LevelController the first time it is read and keeps it, so later reads
    /// skip the scene search; the cache is only refilled while the field is null.
    /// </summary>
    public static LevelController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<LevelController>();
            }
            return _instance;
        }
    }

    #region Unity Methods

    /// <summary>
    /// Hides the player and caches its HealthHandler before any Start runs, so the end-of-game code
    /// can always read the player's death state.
    /// </summary>
    void Awake()
    {
        // The player stays inactive here; Start moves it to its spawn position.
        player.SetActive(false);
        _playerHealthHandler = player.GetComponent<HealthHandler>();
    }

    // Use this for initialization
    public virtual void Start()
    {
        numberOfSpawnedPlayers = 0;
        Input.multiTouchEnabled = true;
        tutorialMessageBox.SetActive(false);

        // Fills the skill slots before the pools are built, reading the active skills from
        // GameData.
        populatePlayerSkills();

        _enemySpawner = GetComponent<EnemySpawner>();
        _enemySpawner.setActive(GameData.Instance.getHighestCompletedLevel() >= 0
          && !GameData.Instance.isBossLevel(GameData.Instance.getSessionLevel()));

        // levelGenerator has to be assigned before generatePlayerSpawns, because FindSpawnPosition
        // reads its spawn list.
        levelGenerator = GetComponent<LevelGenerator>();

        // Keeps the spawn, pool and shader setup from running twice if Start runs again on this
        // instance.
        if (_initDone == false)
        {
            _initDone = true;
            // Makes one spawn for the player and one for each ghost. The player takes one at
            // random here, and initializeGhosts takes the rest.
            generatePlayerSpawns(1 + GameData.Instance.getSessionGhostCount());
            player.transform.position = getPlayerSpawnPosition();

            // The beacon starts 20 units above the player and is left hidden while a cutscene is
            // playing.
            playerBeacon.transform.position = player.transform.position + Vector3.up * 20f;
            playerBeacon.gameObject.SetActive(CutsceneController.Instance == null || !CutsceneController.Instance.isCutScenPlaying());

            initializeGhosts();

            EnemyConfig.initialize();

            // Enemy pools are built here only for non-live-event sessions, and only for the
            // enemies listed for this planet and level.
            if (!GameData.Instance.isLiveEventSession())
            {
                ListConfig<EnemySpecs, EnemyIds>.createPools(
                                EnemyConfig.getEnemyIdsOnPlanet(
                                    GameData.Instance.getSessionPlanet(), GameData.Instance.getSessionLevel()));
            }

            ListConfig<WeaponSpecs, WeaponIds>.createPools(null);
            ListConfig<PoolSpecs, PoolIds>.createPools(null);
            // Make sure to create the pet specs too.
            SkillIds[] activeSkills = GameData.Instance.getActiveSkills();
            // Copies the active skills into an array one slot longer and puts the robo buddy skill
            // in the last slot, so its pool is built with the others. With 3 active skills the
            // array has 4 entries and the buddy is at index 3.
            SkillIds[] skillIds = new SkillIds[activeSkills.Length + 1];
            for (int i = 0; i < activeSkills.Length; ++i)
            {
                skillIds[i] = activeSkills[i];
            }
            skillIds[activeSkills.Length] = SkillIds.PLAYER_SKILL_ROBO_BUDDY;
            ListConfig<SkillSpecs, SkillIds>.createPools(skillIds);

            if (resultsScreen != null)
            {
                resultsScreen.gameObject.SetActive(false);
            }
            if (rewardProgressbar != null)
            {
                rewardProgressbar.gameObject.SetActive(false);
            }

            StartGame();
            GameData.Instance.sessionStarted();
            Shader.SetGlobalFloat("_ATTENUATE", _meshRendererAttenuate);
            Shader.SetGlobalFloat("_RADIUS", _meshRendererRadius);
            Shader.SetGlobalVector("_ShadowDir", _meshRendererShadowDirection);
        }

        // Registered on every Start, outside the one-time block.
        ConsoleCommandManager.RegisterConsoleCommand("debugendgame", debugEndGameCmd, "Ends game with a [true/false] success");
        ConsoleCommandManager.RegisterConsoleCommand("debugcompletemissions", completeMission, "Completes all missions");

        if (SWIMManager.Instance != null)
        {
            // Sends a login from another device to CheckInFromAnotherDeviceDelegate, which pauses
            // play and asks the user to reconnect or exit.
            SWIMManager.Instance.ConnectionService.LoginFromAnotherDevice = CheckInFromAnotherDeviceDelegate;
        }

        GameData.Instance.FadeInGlobalVolume();
    }

    /// <summary>
    /// Called through PlayerSpawnCallback. In a live event coop, once the count reaches exactly the
    /// player plus all ghosts, each registered player shares its skills with the others. Because
    /// the check is ==, this happens once per session.
    /// </summary>
    private void PlayerHasBeenSpawned(PlayerController player)
    {
        numberOfSpawnedPlayers++;

        if (GameData.Instance.isLiveEventCoop() && numberOfSpawnedPlayers == 1 + GameData.Instance.getSessionGhostCount())
        {
            for (int i = 0; i < _players.Count; i++)
            {
                _players[i].GetComponent<PlayerController>().GiveSkillsToOtherTeammates();
            }
        }
    }

    /// <summary>
    /// Subscribes to this object's own spawn delegate while enabled and unsubscribes in OnDisable,
    /// so a disabled controller does not count spawns.
    /// </summary>
    void OnEnable()
    {
        PlayerSpawnCallback += PlayerHasBeenSpawned;
    }

    void OnDisable()
    {
        PlayerSpawnCallback -= PlayerHasBeenSpawned;
    }

    private void StartGame()
    {
        gameRunning = true;
        Time.timeScale = 1;
    }

    public delegate void OnEnemyHitDelegate(GameObject enemyHit, GameObject attacker);
    public OnEnemyHitDelegate OnEnemyHitDelegateCallback;

    /// <summary>
    /// Passes the hit on to any subscribers; with no subscriber the call does nothing.
    /// </summary>
    public void OnEnemyHit(GameObject enemyHit, GameObject attacker)
    {
        if (OnEnemyHitDelegateCallback != null)
        {
            OnEnemyHitDelegateCallback(enemyHit, attacker);
        }
    }

    public delegate void AIKill();
    public AIKill AIKillCallback;

    public delegate void PlayerSpan(PlayerController player);
    public PlayerSpan PlayerSpawnCallback;

    private int numberOfSpawnedPlayers;

    /// <summary>
    /// With one spawn or fewer, the single level spawn point is used as it is. With more, the
    /// points lie on a circle of radius 3 around it, at 360/n*i degrees about the up axis for i =
    /// 1..n. For n = 4 that is 90, 180, 270 and 360 degrees, so the four players stand 3 units away
    /// from the centre in each direction.
    /// </summary>
    void generatePlayerSpawns(int numberOfSpawns)
    {
        _playerSpawns = new List<Vector3>();

        // FindSpawnPosition takes the player spawn out of the level generator's list, so later
        // calls for the same type find the next one or Vector3.zero.
        Vector3 pos = FindSpawnPosition(SpawnType.SPAWN_PLAYER);
        if (numberOfSpawns <= 1) {
            _playerSpawns.Add(pos);
        } else {
            for (int i = 1; i <= numberOfSpawns; ++i) {
                _playerSpawns.Add(pos + Quaternion.AngleAxis(360f / numberOfSpawns * i, Vector3.up) * Vector3.forward * 3f);
            }
        }
    }

    /// <summary>
    /// Picks one of the prepared spawns at random and removes it. Once the list is used up it falls
    /// back to taking a fresh player spawn from the level generator.
    /// </summary>
    Vector3 getPlayerSpawnPosition()
    {
        if (_playerSpawns == null || _playerSpawns.Count == 0) {
            return FindSpawnPosition(SpawnType.SPAWN_PLAYER);
        } else {
            int index = Utils.random(_playerSpawns.Count);
            Vector3 position = _playerSpawns[index];
            _playerSpawns.RemoveAt(index);
            return position;
        }
    }

    /// <summary>
    /// Waits 2000 ms using the Realtime wait, then reuses a popup tagged ObjectivePopup if there is
    /// one, or loads the prefab from Resources, and fills in its two text fields.
    /// </summary>
    IEnumerator showJoinedToTheGameMessage()
    {
        yield return CoroutineUtils.Realtime.WaitFor2000Ms;

        GameObject popup = GameObject.FindGameObjectWithTag("ObjectivePopup");
        if (popup == null)
            popup = Instantiate(Resources.Load("Prefabs/UI/PopupObjectiveComplete", typeof(GameObject))) as GameObject;

        popup.GetComponent<ObjectivePopup>().textHead.text = Localizer.text("JOINED_TO_THE_GAME");
        popup.GetComponent<ObjectivePopup>().objectiveName.text = Localizer.text("PLAYERS_CONNECTED");
    }

    #endregion

    /// <summary>
    /// Skipped for live events of type VERSUS. Otherwise each ghost beacon takes a spawn position
    /// and is placed higher than the one before: 28, 36, 44 units up for ghosts 0, 1 and 2, so the
    /// beacons do not overlap.
    /// </summary>
    void initializeGhosts()
    {
        if (GameData.Instance.getSessionLiveEvent() != null && GameData.Instance.getSessionLiveEvent().eventType == "VERSUS")
            return;

        List<SessionPlayerGhostData> ghostsData = GameData.Instance.getSessionsGhostData();
        for (int i = 0; i < ghostsData.Count; i++)
        {
            GameObject beaconInstance = (GameObject)Instantiate(ghostBeaconPrefab);
            beaconInstance.transform.position = getPlayerSpawnPosition() + Vector3.up * (28f + 8f * i);
            beaconInstance.GetComponent<GhostBeacon>().setGhostInfo(ghostsData[i]);
        }
    }

    /// <summary>
    /// Acts only in the scene named Game. It pauses the game, closes any popup already open so the
    /// new one can show, and then offers reconnect (restart login, then go to the main menu) or
    /// exit (force quit).
    /// </summary>
    void CheckInFromAnotherDeviceDelegate()
    {
        if (SceneManager.GetActiveScene().name == "Game")
        {
            pauseGame();

            if (popupScreen.IsOpened())
            {
                popupScreen.ClosePopup();
            }

            popupScreen.ShowPopup(
              Localizer.text("OTHER_ACCOUNT_LOGIN"),
              Localizer.text("OTHER_ACCOUNT_LOGIN_POPUP"),
              "OTHER_ACCOUNT_LOGGEDIN",
              Localizer.text("RECONNECT"),
              Localizer.text("EXIT"),
              null,
              null,
              false,
              false,
              false,
              () =>
              {
                  SWIMManager.Instance.LoginService.Restart(AfterRestart);
              },
              () =>
              {
                  Utils.ForceQuit();
              });
        }
    }

    void AfterRestart()
    {
        TransitionManager.Instance.transitionTo("MainMenu");
    }

    /// <summary>
    /// Scales each mesh's bounds size by (1 + meshBoundIncrease) and keeps its centre; inactive
    /// children are included. For example, 0.5 turns a size of 2 into 3. An increase of 0 leaves
    /// every mesh as it is.
    /// </summary>
    public static void increaseMeshBounds(GameObject go, float meshBoundIncrease)
    {
        MeshRenderer[] meshRenderers = go.GetComponentsInChildren<MeshRenderer>(true);
        for (int i = 0; i < meshRenderers.Length; ++i)
        {
            if (meshBoundIncrease != 0.0f)
            {
                MeshFilter meshFilter = meshRenderers[i].GetComponent<MeshFilter>();
                    
                if (!meshFilter)
                {
                    meshFilter = meshRenderers[i].gameObject.AddComponent<MeshFilter>();
                }
                if (meshFilter)
                {
                    Mesh mesh = meshFilter.mesh;
                    if (mesh)
                    {
                        mesh.bounds = new Bounds(mesh.bounds.center, mesh.bounds.size * (1f + meshBoundIncrease));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Makes a copy of the prefab and puts it under the prefab's own parent. worldPositionStays is
    /// false, so the copy keeps the prefab's local layout inside that UI container.
    /// </summary>
    public HealthBarElement requestHealthElement()
    {
        HealthBarElement healthBar = GameObject.Instantiate(healthBarPrefab).GetComponent<HealthBarElement>();
        healthBar.transform.SetParent(healthBarPrefab.transform.parent, false);
        return healthBar;
    }

    public DurationElement RequestDurationElement()
    {
        DurationElement duration = GameObject.Instantiate(durationElement).GetComponent<DurationElement>();
        duration.transform.SetParent(durationElement.transform.parent, false);
        return duration;
    }

    /// <summary>
    /// Toggles the pause screen only when the app's pause state differs from the screen's, the game
    /// is running and no cutscene is playing, so one toggle matches one focus change.
    /// </summary>
    protected virtual void OnApplicationPause(bool pause)
    {
        if (pause != pauseScreen.isPaused() && gameRunning)
        {
            if (CutsceneController.Instance == null || !CutsceneController.Instance.isCutScenPlaying()) {
                pauseScreen.togglePause();
            }
        }
    }

    /// <summary>
    /// No bounds check: an index outside the slots found by populatePlayerSkills throws.
    /// </summary>
    public SkillSlot getSlot(int index)
    {
        return _skillSlots[index];
    }
    public SkillSlot[] getSlots()
    {
        return _skillSlots;
    }

    public void stopPlayer()
    {
        player.GetComponent<MovementHandler>().setTarget(null);
        player.GetComponent<UnityStandardAssets.Characters.ThirdPerson.ThirdPersonCharacter>().Stop();
    }

    private LevelGenerator levelGenerator;

    /// <summary>
    /// WaitForSeconds runs on scaled time, so while Time.timeScale is 0 the activation is put off.
    /// The object is checked again after the wait in case it has been destroyed.
    /// </summary>
    IEnumerator activateObjectCoroutine(GameObject go, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (go)
        {
            go.SetActive(true);
        }
    }

    public void activateObject(GameObject go, float delay)
    {
        StartCoroutine(activateObjectCoroutine(go, delay));
    }

    /// <summary>
    /// Assumes at least three skill slots exist; getSlot throws for any missing index.
    /// </summary>
    public void SetAllSkillsInteractable(bool active)
    {
        for (int i = 0; i < 3; i++)
        {
            getSlot(i).setButtonInteractable(active);
        }
    }

    /// <summary>
    /// Each slot's skillIndex points into the active skills array. A slot is initialized and shown
    /// only when that index exists and holds a real skill; a slot past the end of the array or
    /// holding PLAYER_SKILL_NONE is cleared with nulls and hidden.
    /// </summary>
    public virtual void populatePlayerSkills()
    {
        _skillSlots = skillSlotsBase.GetComponentsInChildren<SkillSlot>();

        foreach (SkillSlot ss in _skillSlots)
        {
            if (ss.skillIndex < GameData.Instance.getActiveSkills().Length)
            {
                SkillIds skillId = (SkillIds)GameData.Instance.getActiveSkills().GetValue(ss.skillIndex);
                if (skillId != SkillIds.PLAYER_SKILL_NONE)
                {
                    SkillSpecs skillSpecs = ListConfig<SkillSpecs, SkillIds>.getSpecs(skillId);
                    ss.init(skillSpecs, player);

                    ss.gameObject.SetActive(true);
                }
                else
                {
                    ss.init(null,null);
                    ss.gameObject.SetActive(false);
                }
            }
            else
            {
                ss.init(null, null);
                ss.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns the first generator spawn of the given type and removes it from the generator's
    /// list, so each spawn point is used once. Returns Vector3.zero when none of that type is left.
    /// </summary>
    public virtual Vector3 FindSpawnPosition(SpawnType type)
    {
        int spawnIndex = -1;
        for (int k = 0; k < levelGenerator._spawns.Count; k++)
        {
            if (levelGenerator._spawns[k].type == type)
            {
                spawnIndex = k;
                break;
            }
        }

        if (spawnIndex != -1)
        {
            Vector3 position = levelGenerator._spawns[spawnIndex].transform.position;
            levelGenerator._spawns.RemoveAt(spawnIndex);
            return position;
        }

        return Vector3.zero;
    }

    #region Gameplay Methods

    /// <summary>
    /// Setting timeScale to 0 stops scaled-time coroutines and physics. Coroutines that use
    /// realtime waits or ignore the time scale keep running.
    /// </summary>
    public void pauseGame()
    {
        gameRunning = false;
        GameData.Instance.FadeOutGlobalVolume();
        Time.timeScale = 0;
    }

    public void resumeGame()
    {
        Time.timeScale = 1;
        gameRunning = true;
        GameData.Instance.FadeInGlobalVolume();
    }

    /// <summary>
    /// Marks the objectives done first, so the end checks see all mandatory objectives completed,
    /// then ends with no delay.
    /// </summary>
    public void completeMission()
    {
        MissionController.Instance.CompleteObjectives();
        endGame(0);
    }

    public void AllObjectivesCompleted()
    {
        player.GetComponent<IngameTextHandler>().showText(Localizer.text("PLAYER_ALL_COMPLETE"), 5f);

        updateTutorialStatus();
    }

    /// <summary>
    /// Only session levels 0, 1 and 2 set tutorial flags; level 1 sets two of them. Other levels
    /// change nothing.
    /// </summary>
    private void updateTutorialStatus()
    {
        int currentLevel = GameData.Instance.getSessionLevel();

        if (currentLevel == 0)
        {
            GameData.Instance.tutorialFirstGameplayCompleted = true;
        }
        else if (currentLevel == 1)
        {
            GameData.Instance.tutorialAbilityUpgradeCompleted = true;

            GameData.Instance.tutorialSecondGameplayCompleted = true;
        }
        else if (currentLevel == 2)
        {
            GameData.Instance.tutorialGearUpgradeCompleted = true;
        }
    }

    // this should only be used by the debug-menu
    public void debugEndGame(bool completed)
    {
        // A successful end goes to the first mode controller found, in this order: horde, boss
        // fight, coop, versus. Normal missions fall back to completeMission. A failed end sets the
        // player's health to 0 so the normal death path runs.
        if (completed)
        {
            if (GameData.Instance.isHordeSession())
            {
                HordeModeController.Instance.debugEndHorde(completed);
            }
            else if (BossFightEventController.Instance)
            {
                BossFightEventController.Instance.debugEndEvent(completed);
            }
            else if (CoopEventController.Instance)
            {
                CoopEventController.Instance.DebugEndCoop(completed);
            }
            else if (VersusModeController.Instance)
            {
                VersusModeController.Instance.DebugEnd(completed);
            }
            else
            {
                completeMission();
            }
        }
        else
        {
            player.GetComponent<HealthHandler>().setHealth(0);
        }
    }

    /// <summary>
    /// Set by endGame so repeated calls do nothing. delayedEndResults clears it just before showing
    /// results.
    /// </summary>
    bool EndResultsAlreadyActivated = false;
    IEnumerator delayedEndResults(float delay)
    {
        yield return new WaitForSeconds(delay);

        EndResultsAlreadyActivated = false;
        displayEndResults();
        // The player object is hidden only after the results screen has been asked to show.
        player.SetActive(false);
    }

    /// <summary>
    /// Death takes precedence: a dead player is recorded as a death and counts as a failure even if
    /// the objectives were all done. Success needs the player alive and all mandatory objectives
    /// complete.
    /// </summary>
    public virtual void displayEndResults()
    {
        gameRunning = false;

        bool missionCompleted = false;
        if (_playerHealthHandler.isDead())
        {
            GameData.Instance.recordDeath();
        }
        else if (MissionController.Instance.AreAllMandatoryObjectivesCompleted())
        {
            missionCompleted = true;
        }

        if (GameData.Instance.isLiveEventSession())
            liveEventResultsScreen.showResults(missionCompleted);
        else
            resultsScreen.showResults(missionCompleted);
    }

    public void endGameEvents()
    {
        if (GameData.Instance.tutorialSecondGameplayCompleted == false)
        {
            SWRVE.SendEvent("tutorial.evacuate", null);
            SWRVE.SendUserAttributes(false);
        }

        int fpsMedian = 0;
        // The median FPS is reported as 0 when there is no FPS counter in the scene.
        if (CodeStage.AdvancedFPSCounter.AFPSCounter.Instance)
            fpsMedian = CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.CountFPSMedian();

         GameData.Instance.SetPlayerHealthAtTheEndOfMission(player.GetComponent<HealthHandler>().getHealthPercentage());

        if (_playerHealthHandler.isDead())
        {
            {
                SWRVE.EventBuilder eventBuilder = getMissionEndAnalyticsParams("fail", fpsMedian);
                eventBuilder.AddParam("failReason", "death");
                SWRVE.SendEvent("mission.end", eventBuilder);
                SWRVE.SendUserAttributes(false);
            }
        }
        else if (MissionController.Instance.AreAllMandatoryObjectivesCompleted())
        {
            {
                SWRVE.EventBuilder eventBuilder = getMissionEndAnalyticsParams("success", fpsMedian);
                SWRVE.SendEvent("mission.end", eventBuilder);
                SWRVE.SendUserAttributes(false);
            }

            GameData.Instance.setLevelAsCompleted(GameData.Instance.getSessionLevel());

            // Save level's optional objectives progress :
            IObjectiveHandler[] optionalObjectives = MissionController.Instance.getOptionalObjectives();
            for(int i = 0; i < optionalObjectives.Length; ++i)
            {
                if(optionalObjectives[i].IsFinished())
                {
                    int optionalObjectiveIndex = MissionController.Instance.getOptionalObjectiveIndex(((MonoBehaviour)(object)optionalObjectives[i]).gameObject);
                    GameData.Instance.setOptionalObjectiveOnMissionAsCompleted(GameData.Instance.getSessionLevel(), optionalObjectiveIndex);
                }
            }

            crystalsCounter.AddCrystalsIfCollected();

            // Planet here is the session level plus one. Session level 4 gives planet 5, a
            // milestone, so the event planet_5 is tracked as well as gameplay_career.
            int planet = GameData.Instance.getSessionLevel() + 1;
            if (planet == 5 || planet == 10 || planet == 25 || planet == 50 || planet == 100 || planet == 200)
            {
                AppsFlyerIntegration.TrackEvent(string.Format("planet_{0}", planet), null);
            }

            Dictionary<string, string> eventValues = new Dictionary<string, string>();
            eventValues.Add("planet", planet.ToString());
            AppsFlyerIntegration.TrackEvent("gameplay_career", eventValues);

            GameData.Instance.levelCompleted();
        }
        else if (MissionController.Instance.AreAllMandatoryObjectivesCompleted() == false)
        {
            {
                SWRVE.EventBuilder eventBuilder = getMissionEndAnalyticsParams("fail", fpsMedian);
                eventBuilder.AddParam("failReason", "objectiveFailed");
                SWRVE.SendEvent("mission.end", eventBuilder);
                SWRVE.SendUserAttributes(false);
            }
        }

        // Records which kind of planet was just played, unlocks the achievement once all kinds
        // have been finished, and saves. Planets not named in the switch only trigger the save.
        if (GameData.Instance.AchievementExplorerUnlocked == false)
        {
            switch (GameData.Instance.getSessionPlanet().ToString())
            {
                case "PLANET_JUNGLE":
                    GameData.Instance.JunglePlanetFinished = true;
                    break;
                case "PLANET_DESERT":
                    GameData.Instance.DesertPlanetFinished = true;
                    break;
                case "PLANET_ICE":
                    GameData.Instance.ArcticPlanetFinished = true;
                    break;
            }

            if (GameData.Instance.AllTypeOfPlanetFinished())
            {
                GameData.Instance.AchievementExplorerUnlocked = true;
                SocialManager.Instance.UnlockAchievement("YOUR_EXPLORER_ACHIEVEMENT_ID");
            }

            GameData.Instance.savePlayerData();
        }

        // Same pattern for the equipped weapon: the matching weapon flag is set, and the
        // achievement unlocks once all weapon flags are set.
        if (GameData.Instance.AchievementPragmaticUnlocked == false)
        {
            switch (GameData.Instance.getActiveWeapon().id.ToString())
            {
                case "WEAPON_PLAYER_DEFAULT":
                    GameData.Instance.WEAPON_PLAYER_DEFAULT_Unlocked = true;
                    break;
                case "WEAPON_PLAYER_FLAMER":
                    GameData.Instance.WEAPON_PLAYER_FLAMER_Unlocked = true;
                    break;
                case "WEAPON_PLAYER_SHOTGUN":
                    GameData.Instance.WEAPON_PLAYER_SHOTGUN_Unlocked = true;
                    break;
                case "WEAPON_PLAYER_LASER_GUN":
                    GameData.Instance.WEAPON_PLAYER_LASER_GUN_Unlocked = true;
                    break;
                case "WEAPON_PLAYER_TESLA_GUN":
                    GameData.Instance.WEAPON_PLAYER_TESLA_GUN_Unlocked = true;
                    break;
                case "WEAPON_PLAYER_HAND_CANNON":
                    GameData.Instance.WEAPON_PLAYER_HAND_CANNON_Unlocked = true;
                    break;
                case "WEAPON_PLAYER_MACHINE_GUN":
                    GameData.Instance.WEAPON_PLAYER_MACHINE_GUN_Unlocked = true;
                    break;
                case "WEAPON_PLAYER_PLASMA_EMITTER":
                    GameData.Instance.WEAPON_PLAYER_PLASMA_EMITTER_Unlocked = true;
                    break;
                case "WEAPON_PLAYER_RAY_GUN":
                    GameData.Instance.WEAPON_PLAYER_RAY_GUN_Unlocked = true;
                    break;
                case "WEAPON_PLAYER_PULSE_CARBINE":
                    GameData.Instance.WEAPON_PLAYER_PULSE_CARBINE_Unlocked = true;
                    break;
                case "WEAPON_PLAYER_ENERGY_SHOTGUN":
                    GameData.Instance.WEAPON_PLAYER_ENERGY_SHOTGUN_Unlocked = true;
                    break;
            }

            if (GameData.Instance.AllTypeOfWeaponsUnlocked())
            {
                GameData.Instance.AchievementPragmaticUnlocked = true;
                SocialManager.Instance.UnlockAchievement("YOUR_PRAGMATIC_ACHIEVEMENT_ID");
            }

            GameData.Instance.savePlayerData();
        }

        LevelInfo.Instance.cleanup();
    }

    /// <summary>
    /// Reads active skills 0 to 2, so it needs at least three entries in that array.
    /// </summary>
    SWRVE.EventBuilder getMissionEndAnalyticsParams(string result, int fpsMedian)
    {
        SWRVE.EventBuilder eventBuilder = new SWRVE.EventBuilder();
        eventBuilder.AddParam("result", result);

        eventBuilder.AddParam("planet", GameData.Instance.getSessionLevel() + 1);
        eventBuilder.AddParam("skillNr1Name", GameData.Instance.getActiveSkills()[0]);
        eventBuilder.AddParam("skillNr1Used", GameData.Instance.getItemUsed(0));
        eventBuilder.AddParam("skillNr2Name", GameData.Instance.getActiveSkills()[1]);
        eventBuilder.AddParam("skillNr2Used", GameData.Instance.getItemUsed(1));
        eventBuilder.AddParam("skillNr3Name", GameData.Instance.getActiveSkills()[2]);
        eventBuilder.AddParam("skillNr3Used", GameData.Instance.getItemUsed(2));

        eventBuilder.AddParam("lowestHp", GameData.Instance.getLowestHealthPercentage());
        eventBuilder.AddParam("finalHp", GameData.Instance.GetPlayerHealthPercentage());

        eventBuilder.AddParam("enemiesKilled", GameData.Instance.getSessionKillCount());
        eventBuilder.AddParam("enemiesSpawned", GameData.Instance.GetSessionEnemySpawnCount());

        eventBuilder.AddParam("weaponName", GameData.Instance.getActiveWeapon().name);
        eventBuilder.AddParam("attackButtonUse", GameData.Instance.getAttackButtonUse());
        eventBuilder.AddParam("time", GameData.Instance.getSessionLength());
        eventBuilder.AddParam("playerLevel", GameData.Instance.getPlayerLevel());
        eventBuilder.AddParam("playerClass", (EPlayerClassType)GameData.Instance.GetPioneerClassEquipped());
        eventBuilder.AddParam("missionId", GameData.Instance.getTotalMissionNo());
        eventBuilder.AddParam("fps", fpsMedian);
        eventBuilder.AddParam("goblin", GameData.Instance.getSessionGoblinStatus());

        int level = GameData.Instance.getSessionLevel();
        string typeMission = "normal";
        // Boss is checked before coop, so a level that is both is reported as boss.
        if (GameData.Instance.isBossLevel(level)) {
            typeMission = "boss";
        } else if (GameData.Instance.isMultiplayerMission(level)) {
            typeMission = "coop";
        }

        eventBuilder.AddParam("typeMission", typeMission);

        Mission mission = GameData.Instance.GetCurrentMission();
		int stars = 0;
        // Checks three star slots. A slot with no condition reports n/a; otherwise it reports old
        // if the star was already earned before, yes if its condition succeeded this run, or no.
        // Only yes adds to stars. For example, old, yes and no give stars = 1.
        for (int i = 0; i < 3; i++)
        {
            string starType = "n/a";
            string result2 = "n/a";

            if (mission && i < mission.starConditionsList.Count && mission.starConditionsList[i] != null)
            {
                starType = mission.starConditionsList[i].starConditionScript.name;
                if (GameData.Instance.isMissionStarObtained(level, i)) {
                    result2 = "old";
                } else if (mission.starConditionsList[i] != null && mission.starConditionsList[i].starConditionScript.getIsSuccess()) {
                    result2 = "yes";
                    ++stars;
                } else {
                    result2 = "no";
                }
            }
            eventBuilder.AddParam("starNr" + (i + 1) + "Type", starType);
            eventBuilder.AddParam("starNr" + (i + 1) + "Result", result2);
        }
        eventBuilder.AddParam("stars", stars);

        BossEnemyHandler boss = FindObjectOfType<BossEnemyHandler>();
        // Reported as 0 when there is no boss in the scene.
        float bossHp = (boss) ? boss.gameObject.GetComponent<HealthHandler>().getHealthPercentage() : 0.0f;
        bool isUltraBoss = GameData.Instance.getCampaign().IsXeldarFightMission(level + 1);

        eventBuilder.AddParam("ultraBoss", isUltraBoss ? "yes" : "no");
        eventBuilder.AddParam("bossName", MissionController.GetBossName(GameData.Instance.getSessionLevel()+1, false));
        eventBuilder.AddParam("bossHp", bossHp);

        return eventBuilder;
    }

    /// <summary>
    /// Slides the action panel down by its own height over 0.5 s. It ignores the time scale, so it
    /// still moves after the game is paused.
    /// </summary>
    void hideIngameActionPanel()
    {
        GameObject ingameActionPanel = GameObject.Find("IngameActionPanel");

        if (ingameActionPanel)
        {
            Hashtable moveParams = new Hashtable();
            moveParams.Add("easetype", iTween.EaseType.easeInSine);
            moveParams.Add("time", 0.5f);
            moveParams.Add("y", -ingameActionPanel.GetComponent<RectTransform>().rect.height);
            moveParams.Add("isrect", true);
            moveParams.Add("movetopath", false);
            moveParams.Add("ignoretimescale", true);

            iTween.MoveTo(ingameActionPanel, moveParams);
        }
    }

    /// <summary>
    /// Stops the game right away and turns off the player and its health handler, so nothing more
    /// changes the outcome while the results wait for the delay.
    /// </summary>
    public virtual void endGame(float delay)
    {
        if (EndResultsAlreadyActivated == false)
        {
            gameRunning = false;
            player.GetComponent<PlayerController>().disablePlayer();
            _playerHealthHandler.enabled = false;
            StartCoroutine(delayedEndResults(delay));
            EndResultsAlreadyActivated = true;
        }
    }

    /// <summary>
    /// Only the exact string true counts as success; any other argument ends the game as a failure.
    /// </summary>
    void debugEndGameCmd(string success)
    {
        debugEndGame(success.Equals("true"));
    }

    #endregion

    /// <summary>
    /// Saves the current god-mode state before applying the new one and its duration.
    /// </summary>
    public void setPlayerGodMode(bool godModeState, float duration)
    {
        _playerGodModePreviousState = _playerHealthHandler.getGodMode();
        _playerHealthHandler.SetGodMode(godModeState, "LevelController.setPlayerGodMode", duration);
    }

    public void registerPlayer(GameObject player)
    {
        if (_players.Contains(player))
        {
            return;
        }

        _players.Add(player);
    }

    /// <summary>
    /// Returns the live list itself, so the caller sees later registrations.
    /// </summary>
    public List<GameObject> getPlayers()
    {
        return _players;
    }
}
