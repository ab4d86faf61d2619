// The "Game" scene as the start plays it: a campaign mission's level. In Unity the scene file holds these objects
// and the mission's prefab holds its objective; this class creates them and sets the fields the scene sets.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;

public static class GameScene
{
    /// <summary>Seconds the player stands in the mission's capture area to complete it.</summary>
    public const float CaptureSeconds = 10f;

    /// <summary>
    /// The level: its controller with the enemy spawner, spawn points and music; the player; the HUD and screens;
    /// and the current mission's objective, a capture area around the player's spawn spot.
    /// </summary>
    public static void Create()
    {
        GameObject level = new GameObject("LevelController");
        level.SetActive(false);
        level.AddComponent<LevelInfo>();
        level.AddComponent<EnemySpawner>();
        LevelGenerator generator = level.AddComponent<LevelGenerator>();
        generator.pieceSize = 10f;
        PlayerSpawnPoint spawn = Child("PlayerSpawn", level).AddComponent<PlayerSpawnPoint>();
        spawn.type = SpawnType.SPAWN_PLAYER;
        generator._spawns.Add(spawn);
        LevelController controller = level.AddComponent<LevelController>();
        LevelMusic music = level.AddComponent<LevelMusic>();
        music.explorationGroup = new AudioMixerGroup();
        music.combatGroup = new AudioMixerGroup();
        new GameObject("Pathfinder").AddComponent<Pathfinder>();

        controller.mainCamera = new GameObject("MainCamera").AddComponent<Camera>();
        controller.mainCamera.gameObject.AddComponent<CameraFollow>();
        controller.mainCamera.gameObject.AddComponent<CameraMain>();

        GameObject hud = new GameObject("HUD");
        hud.AddComponent<RectTransform>();
        controller.player = CreatePlayer(hud);
        controller.playerBeacon = Child("PlayerBeacon", level).AddComponent<PlayerBeacon>();
        controller.ghostBeaconPrefab = EngineHost.CreatePrefab("GhostBeacon");
        controller.ghostBeaconPrefab.AddComponent<GhostBeacon>();
        controller.tutorialMessageBox = Child("TutorialMessageBox", hud);
        controller.pauseScreen = Child("PauseScreen", hud).AddComponent<PauseScreenHandler>();
        controller.pauseScreen.pausePanel = Child("PausePanel", controller.pauseScreen.gameObject);
        controller.pauseScreen.pausePanel.SetActive(false);
        controller.popupScreen = Child("Popup", hud).AddComponent<PopupHandler>();
        controller.healthBarPrefab = Child("HealthBar", hud).AddComponent<HealthBarElement>();
        controller.durationElement = Child("Duration", hud).AddComponent<DurationElement>();
        controller.durationElement.fillImage = UI<Image>("Fill", controller.durationElement.gameObject);
        controller.crystalsCounter = Child("CrystalsCounter", hud).AddComponent<CrystalsGameplayHandler>();
        controller.crystalsCounter.crystalsText = UI<Text>("Crystals", controller.crystalsCounter.gameObject);
        controller.hcCounter = Child("GemsCounter", hud).AddComponent<CurrencyGameplayHandler>();
        controller.resultsScreen = CreateResultsScreen(hud);
        controller.skillSlotsBase = CreateSkillSlots(hud, controller.player);
        UI<Button>("AttackButton", hud);
        controller.player.GetComponent<PlayerShootingHandler>().attackButton = GameObject.Find("AttackButton").GetComponent<Button>();

        GameObject popup = Child("PopupObjectiveComplete", hud);
        popup.tag = "ObjectivePopup";
        ObjectivePopup objectivePopup = popup.AddComponent<ObjectivePopup>();
        objectivePopup.textHead = UI<Text>("Head", popup);
        objectivePopup.objectiveName = UI<Text>("Name", popup);

        MissionController missions = level.AddComponent<MissionController>();
        missions.ObjectiveColors = new[] { new Color(1f, 0.8f, 0f), new Color(0f, 0.8f, 1f), new Color(1f, 0f, 1f) };
        missions.ObjectivesTracker = Child("ObjectivesTracker", hud);

        Mission mission = GameData.Instance.GetCurrentMission();
        if (mission != null)
        {
            mission.Objectives = new List<Objective> { CreateCaptureArea(spawn.transform.position) };
        }
        level.SetActive(true);
        if (GameData.Instance.isLiveEventCoop()) CreateCoopMode(level, hud);
        if (GameData.Instance.getSessionLiveEvent() != null && GameData.Instance.getSessionLiveEvent().eventType == "BOSSFIGHT") CreateBossFightMode(level, hud);
        if (GameData.Instance.isHordeSession()) CreateHordeMode(level, hud);
        if (GameData.Instance.isLiveEventVersus()) CreateVersusMode(level, hud);
        // A live event whose mode brings no results screen of its own gets the common one.
        if (GameData.Instance.isLiveEventSession() && controller.liveEventResultsScreen == null) controller.liveEventResultsScreen = CreateLiveEventResults(level, hud);
    }

    /// <summary>
    /// A horde event's objects: the mode controller with its objective, the turret it places at the map's turret
    /// positions, the HUD's horde timer and top three, and the horde results screen with its score sender.
    /// </summary>
    public static void CreateHordeMode(GameObject level, GameObject hud)
    {
        GameObject mode = Child("HordeMode", level);
        mode.SetActive(false);
        mode.AddComponent<HordeModeObjectiveHandler>();
        HordeModeController horde = mode.AddComponent<HordeModeController>();
        horde.turretPrefab = CreateTurret();
        horde.resultsScreen = CreateHordeResultsScreen(hud);
        mode.SetActive(true);

        GameObject timer = Child("HordeTimer", hud);
        timer.SetActive(false);
        timer.AddComponent<HordeTimer>().timerText = UI<Text>("Time", timer);
        timer.SetActive(true);

        GameObject top = Child("HordeTopPlayers", hud);
        top.SetActive(false);
        GameObject[] rows = new GameObject[3];
        for (int i = 0; i < rows.Length; i++)
        {
            rows[i] = Child("TopPlayer" + i, top);
            HordeTopPlayerObject row = rows[i].AddComponent<HordeTopPlayerObject>();
            row.Name = UI<Text>("Name", rows[i]);
            row.Points = UI<Text>("Points", rows[i]);
        }
        HordeTopPlayers topPlayers = top.AddComponent<HordeTopPlayers>();
        typeof(HordeTopPlayers).GetField("topPlayersObjects", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(topPlayers, rows);
        top.SetActive(true);
    }

    // A turret: its health with the bar, gun and aim, the repair circle, text and the wreck's smoke.
    static GameObject CreateTurret()
    {
        GameObject turret = EngineHost.CreatePrefab("Turret");
        turret.AddComponent<CapsuleCollider>().radius = 1f;
        HealthHandler health = turret.AddComponent<HealthHandler>();
        health.type = HealthType.TYPE_FRIENDLY;
        health.healthBase = 300f;
        health.hideHealthBarOnDeath = false;
        health.healthbar = UI<Image>("HealthBar", Child("HealthBarRoot", turret));
        turret.AddComponent<TurretShootingHandler>();
        turret.AddComponent<TurretAI>();
        turret.AddComponent<IngameTextHandler>().textBase = UI<Text>("Text", turret);
        Child("RepairCircle", turret).AddComponent<ObjectiveCircle>().Radius = 4f;
        HordeTurretHandler handler = turret.AddComponent<HordeTurretHandler>();
        handler.DisplayText = "HORDE_TURRET_REPAIR";
        handler.ProgressText = "HORDE_TURRET_REPAIRING";
        handler.destroyedParticlesParent = Child("DestroyedParticles", turret);
        Child("Smoke", handler.destroyedParticlesParent).AddComponent<ParticleSystem>();
        handler.progressBase = Child("RepairProgress", turret);
        handler.progressFill = UI<Image>("Fill", handler.progressBase);
        return turret;
    }

    // The results screen (closed until the run ends): victory panel, failure screen, score, reward and rank panels,
    // the leaderboard panel and popup, the buttons; its score sender greys Continue until the score is sent.
    static HordeResultsScreen CreateHordeResultsScreen(GameObject hud)
    {
        GameObject screen = Child("HordeResultsScreen", hud);
        screen.SetActive(false);
        HordeResultsScreen results = screen.AddComponent<HordeResultsScreen>();
        results.objectsToHide = new List<GameObject>();
        results.victoryPanel = UI<Button>("VictoryPanel", screen).gameObject;
        results.victoryPanel.AddComponent<CanvasGroup>();
        Child("Confetti", results.victoryPanel).AddComponent<ParticleSystem>();
        results.victoryPanel.GetComponent<Button>().onClick.AddListener(() => results.showHordeResults(true));
        results.failureScreen = Child("FailureScreen", screen).AddComponent<FailureScreenHandler>();
        results.failureScreen.reviveButtons = Child("ReviveButtons", results.failureScreen.gameObject);
        results.failureScreen.gameObject.SetActive(false);
        results.resultsPanel = Child("ResultsPanel", screen);
        results.resultsPanel.AddComponent<RectTransform>().sizeDelta = new Vector2(800f, 600f);
        results.successScreenWidth = 1200f;
        results.resultsPanel.SetActive(false);
        GameObject panel = results.resultsPanel;
        results.failureHeader = Child("FailureHeader", panel);
        results.successHeader = Child("SuccessHeader", panel);
        results.scoresContainer = Child("Scores", panel);
        results.currentScoreContainer = Child("CurrentScore", results.scoresContainer);
        results.currentScore = UI<Text>("Time", results.currentScoreContainer);
        results.bestScoreContainer = Child("BestScore", results.scoresContainer);
        results.bestScore = UI<Text>("Time", results.bestScoreContainer);
        results.newHighScore = Child("NewHighScore", results.scoresContainer);
        results.resultsScreenRewards = Child("Rewards", panel).AddComponent<RewardProgressBar>();
        results.resultsScreenRewards.fillbar = UI<Image>("Fill", results.resultsScreenRewards.gameObject);
        results.rankPointsEarnedContainer = Child("RankPointsEarned", panel);
        results.rankPointsHandler = Child("RankPoints", panel).AddComponent<RankPointsHandler>();
        results.rankPointsHandler.rankPointsEarnedText = UI<Text>("Earned", results.rankPointsEarnedContainer);
        results.rankPointsHandler.rankLevelText = UI<Text>("Level", results.rankPointsHandler.gameObject);
        results.rankPointsHandler.rankPointsText = UI<Text>("Points", results.rankPointsHandler.gameObject);
        results.rankPointsHandler.RankUpPopup = Child("RankUpPopup", screen);
        results.rankPointsHandler.RankUpPopup.AddComponent<RankUpRewardPanel>();
        results.rankPointsHandler.RankUpPopup.SetActive(false);
        results.LeaderboardsContainer = UI<RectTransform>("Leaderboards", panel);
        results.leaderboardsFinishHordeInfo = Child("FinishHordeInfo", results.LeaderboardsContainer.gameObject);
        results.leaderboardsPanel = CreateLeaderboard(results.LeaderboardsContainer.gameObject);
        results.backToMenuButton = UI<Button>("BackToMenu", panel).gameObject;
        results.backToMenuButton.GetComponent<Button>().onClick.AddListener(results.backToMenu);
        results.repeatButton = UI<Button>("Repeat", panel).gameObject;
        results.repeatButton.GetComponent<Button>().onClick.AddListener(results.repeatMission);
        results.continueButton = UI<Button>("Continue", panel).gameObject;
        results.continueButton.GetComponent<Button>().onClick.AddListener(results.continueClicked);
        // Beside the screen, which closes when the chest opens.
        results.chestOpeningPanel = Child("ChestOpeningPanel", hud).AddComponent<ChestOpeningPanelHandler>();
        results.chestOpeningPanel.gameObject.SetActive(false);
        UI<Button>("ChestContinue", results.chestOpeningPanel.gameObject).onClick.AddListener(results.chestOpeningPanel.ContinueClicked);

        // The popup wakes with the screen (its board makes its league list then); showHordeResults hides it.
        results.leaderboardsPopup = Child("LeaderboardsPopup", screen);
        HordeSendLeaderboardScore sender = screen.AddComponent<HordeSendLeaderboardScore>();
        sender.leaderboardHandler = CreateLeaderboard(results.leaderboardsPopup);
        sender.leaderboardsResultPopup = results.leaderboardsPopup;
        sender.leaderboardsResultPopupScript = results.leaderboardsPopup.AddComponent<LeaderboardsResultPopup>();
        sender.leaderboardsResultPopupScript.leaderboardHandler = sender.leaderboardHandler;
        sender.leaderboardsResultPopupScript.currentScore = UI<Text>("Time", results.leaderboardsPopup);
        GameObject timer = Child("LiveEventTimer", results.leaderboardsPopup);
        timer.SetActive(false);
        sender.leaderboardsResultPopupScript.liveEventTimer = timer.AddComponent<LiveEventTimer>();
        sender.leaderboardsResultPopupScript.liveEventTimer.timerText = UI<Text>("Text", timer);
        Button popupMenu = UI<Button>("BackToMenu", results.leaderboardsPopup);
        popupMenu.onClick.AddListener(results.backToMenu);
        sender.continueButton = UI<DelayedButton>("Continue", results.leaderboardsPopup);
        sender.continueButton.onClick.AddListener(results.backToMenu);
        sender.continueButtonImage = UI<Image>("Image", sender.continueButton.gameObject);
        sender.continueButtonImageTop = UI<Image>("Top", sender.continueButton.gameObject);
        return results;
    }

    // A leaderboard panel with its throbber and the local board (rows of players grouped under their rewards).
    static LeaderboardHandler CreateLeaderboard(GameObject parent)
    {
        GameObject board = Child("Leaderboard", parent);
        board.SetActive(false);
        LeaderboardHandler handler = board.AddComponent<LeaderboardHandler>();
        handler.Throbber = Child("Throbber", board);
        handler.LocalLeaderboardParent = Child("Local", board);
        handler.LocalLeaderboardPrefab = EngineHost.CreatePrefab("LocalLeaderboard");
        LocalLeaderboardHandler local = handler.LocalLeaderboardPrefab.AddComponent<LocalLeaderboardHandler>();
        local.contentPanel = Child("Content", handler.LocalLeaderboardPrefab).AddComponent<RectTransform>();
        local.coin = new List<LocalLeaderboardHandler.rewardCurrencyIcon> { new LocalLeaderboardHandler.rewardCurrencyIcon { startValue = -1 } };
        local.hc = new List<LocalLeaderboardHandler.rewardCurrencyIcon> { new LocalLeaderboardHandler.rewardCurrencyIcon { startValue = -1 } };
        local.playerPrefab = EngineHost.CreatePrefab("LeaderboardPlayer");
        local.playerPrefab.AddComponent<RectTransform>();
        LeaderboardPlayerHandler row = local.playerPrefab.AddComponent<LeaderboardPlayerHandler>();
        row.Name = UI<Text>("Name", local.playerPrefab);
        row.Time = UI<Text>("Time", local.playerPrefab);
        row.Rank = UI<Text>("Rank", local.playerPrefab);
        row.DecreaseIcon = Child("Decrease", local.playerPrefab);
        row.IncreaseIcon = Child("Increase", local.playerPrefab);
        row.Background = UI<Image>("Background", local.playerPrefab);
        local.trophyGroupPrefab = EngineHost.CreatePrefab("TrophyGroup");
        local.trophyGroupPrefab.AddComponent<RectTransform>();
        TrophyGroup group = local.trophyGroupPrefab.AddComponent<TrophyGroup>();
        group.rewardIcon = UI<Image>("Icon", local.trophyGroupPrefab);
        group.firstRewardValue = UI<Text>("First", local.trophyGroupPrefab);
        UI<Image>("Icon", group.firstRewardValue.gameObject);
        group.secondRewardValue = UI<Text>("Second", Child("SecondReward", local.trophyGroupPrefab));
        UI<Image>("Icon", group.secondRewardValue.gameObject);
        local.leaderboardAnimation = handler.LocalLeaderboardPrefab.AddComponent<LeaderboardAnimation>();
        // The board's scroll view, which the animation of the player's climb scrolls to his new place.
        handler.LocalLeaderboardPrefab.AddComponent<RectTransform>();
        local.leaderboardAnimation.ScrollRect = handler.LocalLeaderboardPrefab.AddComponent<ScrollRect>();
        local.leaderboardAnimation.ScrollContent = (RectTransform)local.contentPanel;
        board.SetActive(true);
        return handler;
    }

    static GameObject CreatePlayer(GameObject hud)
    {
        GameObject player = new GameObject("Player");
        player.SetActive(false);
        player.tag = "Player";
        player.AddComponent<CapsuleCollider>().radius = 0.5f;
        player.AddComponent<ThirdPersonCharacter>();
        player.AddComponent<TapToMove>().speed = 5f;
        PlayerHealthHandler health = player.AddComponent<PlayerHealthHandler>();
        health.type = HealthType.TYPE_FRIENDLY;
        health.healthBase = 100f;
        player.AddComponent<PlayerSkillsData>();
        player.AddComponent<PlayerShootingHandler>();
        player.AddComponent<PlayerLevelupHandler>();
        IngameTextHandler text = player.AddComponent<IngameTextHandler>();
        text.textBase = UI<Text>("PlayerText", hud);
        PlayerController playerController = player.AddComponent<PlayerController>();
        playerController.playerNameText = UI<Text>("PlayerName", hud);
        GameObject arrow = Child("ObjectiveArrow", hud);
        arrow.SetActive(false);
        arrow.AddComponent<ParticleSystem>();
        ObjectiveArrow objectiveArrow = arrow.AddComponent<ObjectiveArrow>();
        objectiveArrow.objectiveArrow = UI<Image>("Arrow", arrow).GetComponent<RectTransform>();
        playerController.objectiveIndicator = objectiveArrow;
        player.SetActive(true);
        return player;
    }

    // The HUD's three skill buttons under "ActionButtons"; LevelController gives each its item.
    static GameObject CreateSkillSlots(GameObject hud, GameObject player)
    {
        GameObject slots = Child("ActionButtons", hud);
        for (int i = 0; i < 3; i++)
        {
            SkillSlot slot = UI<Button>("SkillButton" + i, slots).gameObject.AddComponent<SkillSlot>();
            slot.skillIndex = i;
            slot.cooldownBase = Child("CooldownBase", slot.gameObject);
            slot.cooldownBase.SetActive(false);
            slot.cooldownImage = UI<Image>("Cooldown", slot.cooldownBase);
            slot.cooldownText = UI<Text>("CooldownText", slot.cooldownBase);
            slot.iconImage = UI<Image>("Icon", slot.gameObject);
            slot.instanceCountBase = Child("InstanceCount", slot.gameObject);
            slot.instanceCountFill = UI<Image>("Fill", slot.instanceCountBase);
            slot.instanceCountText = UI<Text>("Count", slot.instanceCountBase);
            slot.playerHealthHandler = player.GetComponent<HealthHandler>();
            slot.GetComponent<Button>().onClick.AddListener(slot.activated);
        }
        return slots;
    }

    static ResultsScreenHandler CreateResultsScreen(GameObject hud)
    {
        GameObject screen = Child("ResultsScreen", hud);
        ResultsScreenHandler results = screen.AddComponent<ResultsScreenHandler>();
        results.successPanel = Child("Success", screen);
        results.failurePanel = Child("Failure", screen);
        results.coinsText = UI<Text>("Coins", screen);
        results.gemsText = UI<Text>("Gems", screen);
        return results;
    }

    /// <summary>
    /// A live event's results screen (shown by showResults): the victory panel (a tap shows the results), the
    /// results panel with the score, best score, reward bar and rank points, the league leaderboard, the result
    /// popup with its league movement, the buttons (menu, again, continue), the chest panel, the event's timer, and
    /// the score sender beside the screen.
    /// </summary>
    public static LiveEventResultsScreen CreateLiveEventResults(GameObject level, GameObject hud)
    {
        GameObject screen = Child("LiveEventResultsScreen", hud);
        screen.SetActive(false);
        screen.AddComponent<RectTransform>();
        LiveEventResultsScreen results = screen.AddComponent<LiveEventResultsScreen>();
        // The timer wakes with the level (it reads the level's player).
        results.liveEventTimer = UI<LiveEventTimer>("LiveEventTimer", level);
        results.liveEventTimer.timerText = UI<Text>("Time", results.liveEventTimer.gameObject);
        results.victoryPanel = UI<Button>("VictoryPanel", screen).gameObject;
        results.victoryPanel.AddComponent<CanvasGroup>();
        Child("Particles", results.victoryPanel).AddComponent<ParticleSystem>();
        results.victoryPanel.GetComponent<Button>().onClick.AddListener(() => results.showLiveEventResults(true));
        results.victoryPanel.SetActive(false);
        results.resultsPanel = Child("ResultsPanel", screen);
        results.resultsPanel.AddComponent<RectTransform>().sizeDelta = new Vector2(800f, 600f);
        results.resultsPanel.SetActive(false);
        results.leaderboardsPanel = LiveEventsMenu.CreateLeaderboard(Child("Leaderboards", results.resultsPanel));
        results.chestOpeningPanel = Child("ChestOpeningPanel", screen).AddComponent<ChestOpeningPanelHandler>();
        results.chestOpeningPanel.gameObject.SetActive(false);
        results.objectsToHide = new List<GameObject>();
        results.backToMenuButton = UI<Button>("BackToMenuButton", results.resultsPanel).gameObject;
        results.backToMenuButton.GetComponent<Button>().onClick.AddListener(results.backToMenu);
        results.repeatButton = UI<Button>("RepeatButton", results.resultsPanel).gameObject;
        results.repeatButton.GetComponent<Button>().onClick.AddListener(results.repeatMission);
        results.continueButton = UI<Button>("ContinueButton", results.resultsPanel).gameObject;
        results.continueButton.GetComponent<Button>().onClick.AddListener(results.continueClicked);
        LiveEventsMenu.Fill(results);
        screen.AddComponent<PlayMusic>().enabled = false;

        LiveEventSendLeaderboardScore sender = screen.AddComponent<LiveEventSendLeaderboardScore>();
        sender.liveEventTimer = results.liveEventTimer;
        sender.leaderboardHandler = results.leaderboardsPanel;
        sender.leaderboardsResultPopup = results.leaderboardsPopup;
        sender.leaderboardsResultPopupScript = results.leaderboardsPopup.AddComponent<LeaderboardsResultPopup>();
        sender.leaderboardsResultPopupScript.liveEventTimer = results.liveEventTimer;
        sender.leaderboardsResultPopupScript.leaderboardHandler = results.leaderboardsPanel;
        LiveEventsMenu.Fill(sender.leaderboardsResultPopupScript);
        sender.leaderboardsTournamentOverInfo = results.leaderboardsTournamentOverInfo;
        sender.continueButton = results.continueButton.AddComponent<DelayedButton>();
        LiveEventsMenu.Fill(sender);
        return results;
    }

    static Objective CreateCaptureArea(Vector3 position)
    {
        GameObject area = new GameObject("ObjectiveCaptureArea");
        area.SetActive(false);
        area.transform.position = position;
        area.AddComponent<EnemySpawner>();
        area.AddComponent<IngameTextHandler>().textBase = UI<Text>("ObjectiveText", area);
        Child("Circle", area).AddComponent<ObjectiveCircle>().Radius = 5f;
        ObjectiveCaptureArea capture = area.AddComponent<ObjectiveCaptureArea>();
        capture.captureTimeSeconds = CaptureSeconds;
        capture.expCurve = new AnimationCurve();
        capture.ObjectiveName = "OBJECTIVE_CAPTURE_AREA";
        capture.captureText = "OBJECTIVE_CAPTURE";
        capture.capturingText = "OBJECTIVE_CAPTURING";
        capture.progressBase = UI<Image>("ProgressBase", area);
        capture.questProgress = UI<Image>("Progress", capture.progressBase.gameObject);
        area.SetActive(true);
        Objective objective = new Objective();
        objective.Handler = capture;
        return objective;
    }

    // A live event map's ground: one terrain box over the map's size, on the layer ghosts and drops ray-cast for.
    static void CreateEventGround(LiveEventLevelConfig map)
    {
        LayerMask.SetLayerName(TerrainLayer, "TerrainPlane");
        GameObject ground = new GameObject("Terrain") { layer = TerrainLayer };
        ground.transform.position = new Vector3(map.mapSize.x / 2f, -0.1f, map.mapSize.y / 2f);
        ground.AddComponent<BoxCollider>().size = new Vector3(map.mapSize.x, 0.2f, map.mapSize.y);
    }

    /// <summary>
    /// A coop event's level: the map's ground, the ghost controller that brings the matched teammates in, and the
    /// generator the enemies go for (tagged "CoopGenerator", its health switched on when the first wave starts); the
    /// mode controller with its objective, the enemy spawner prefab it places at the map's spawners (their capsules are
    /// the map's art) and the revive circle it puts on each player; the live event's HUD (the coop canvas with the
    /// generator's bar and the revive screen, the wave reward strip, the team panel, the wave reward panel, the
    /// countdown, the timer) and the results screen.
    /// </summary>
    public static void CreateCoopMode(GameObject level, GameObject hud)
    {
        LiveEventLevelConfig map = GameData.Instance.getEventLevelConfig();
        CreateEventGround(map);
        // The teammates the coop tile matched come down in their beacons as ghosts.
        EngineHost.SetResource("Prefabs/Characters/Player", CreatePlayerPrefab());
        new GameObject("GhostController").AddComponent<GhostController>();

        GameObject generator = new GameObject("Generator");
        generator.SetActive(false);
        generator.tag = "CoopGenerator";
        generator.transform.position = new Vector3(map.mapSize.x / 2f, 0f, map.mapSize.y / 2f);
        generator.AddComponent<BoxCollider>().size = new Vector3(3f, 3f, 3f);
        HealthHandler generatorHealth = generator.AddComponent<HealthHandler>();
        generatorHealth.type = HealthType.TYPE_FRIENDLY;
        generatorHealth.healthBase = 1000f;
        generatorHealth.enabled = false;
        generator.SetActive(true);

        GameObject helperObject = Child("LiveEventsHelper", hud);
        helperObject.tag = "LiveEventsHelper";
        LiveEventsInGameHelper helper = helperObject.AddComponent<LiveEventsInGameHelper>();
        GameObject canvas = Child("CoopMainCanvas", helperObject);
        canvas.SetActive(false);
        helper.coopMainCanvas = canvas.AddComponent<CoopMainCanvas>();
        helper.coopMainCanvas.coopTimer = Child("CoopTimer", canvas);
        helper.coopMainCanvas.generatorHealthBarObject = Child("GeneratorHealthBar", canvas);
        helper.coopMainCanvas.generatorHealthBarImage = UI<Image>("Fill", helper.coopMainCanvas.generatorHealthBarObject);
        helper.coopMainCanvas.coopRevivieScreen = Child("ReviveScreen", canvas).AddComponent<CoopRevivieScreen>();
        helper.coopMainCanvas.coopRevivieScreen.gameObject.SetActive(false);
        canvas.SetActive(true);
        helper.endlesRewardsBar = CreateRewardStrip(helperObject);
        helper.CoopTeamPanel = new[] { CreateTeamPanel("CoopTeamPanel", helperObject) };
        helper.waveClearedPanelHandlerSmall = Child("WaveReward", helperObject).AddComponent<WaveClearedPanelHandler>();
        helper.waveClearedPanelHandlerSmall.rewardAmountText = UI<Text>("Amount", helper.waveClearedPanelHandlerSmall.gameObject);
        helper.waveClearedPanelHandlerSmall.killedPlayerText = UI<Text>("Killed", helper.waveClearedPanelHandlerSmall.gameObject);
        helper.waveClearedPanelHandlerSmall.gameObject.SetActive(false);
        helper.coopFullScreenCountDownHandler = Child("CountDown", helperObject).AddComponent<FullScreenCountDownHandler>();
        helper.coopFullScreenCountDownHandler.counterText = UI<Text>("Counter", helper.coopFullScreenCountDownHandler.gameObject);
        helper.coopFullScreenCountDownHandler.gameObject.SetActive(false);
        LiveEventTimer timer = CreateLiveEventTimer(hud);

        GameObject mode = Child("CoopMode", level);
        mode.SetActive(false);
        mode.AddComponent<CoopEventObjectiveHandler>();
        CoopEventController coop = mode.AddComponent<CoopEventController>();
        coop.ReviveCirclePrefab = EngineHost.CreatePrefab("ReviveCircle");
        coop.ReviveCirclePrefab.AddComponent<RevivePlayerHandler>().progressFill = UI<Image>("Fill", coop.ReviveCirclePrefab);
        coop.hordeSpawnerPrefab = EngineHost.CreatePrefab("CoopEnemySpawner").AddComponent<CoopEnemySpawner>();
        mode.SetActive(true);

        LiveEventResultsScreen results = CreateLiveEventResultsScreen(hud);
        results.liveEventTimer = timer;
        results.GetComponent<LiveEventSendLeaderboardScore>().liveEventTimer = timer;
        level.GetComponent<LevelController>().liveEventResultsScreen = results;
    }

    // The coop wave reward strip: its five slots, each a reward with its icon, amount, bars and done markers.
    static EndlesRewardsBar CreateRewardStrip(GameObject parent)
    {
        GameObject stripObject = Child("EndlesRewardsBar", parent);
        stripObject.SetActive(false);
        EndlesRewardsBar strip = stripObject.AddComponent<EndlesRewardsBar>();
        strip.container = UI<RectTransform>("Container", stripObject).transform;
        GameObject slot = EngineHost.CreatePrefab("RewardSlot");
        slot.AddComponent<RectTransform>().sizeDelta = new Vector2(120f, 120f);
        EndlesRewardsReward reward = slot.AddComponent<EndlesRewardsReward>();
        reward.rewardGO = Child("Reward", slot);
        reward.rewardBG = UI<Image>("Background", reward.rewardGO);
        reward.rewardIcon = UI<Image>("Icon", reward.rewardGO);
        reward.rewardAmount = UI<Text>("Amount", reward.rewardGO);
        reward.rankingPointsAmount = UI<Text>("RankPoints", reward.rewardGO);
        reward.doneStateGO = new[] { Child("Done", reward.rewardGO) };
        reward.progressbar = UI<Image>("Progress", slot);
        reward.emptyProgressbar = UI<Image>("EmptyProgress", slot);
        strip.prefabToSpawn = reward;
        stripObject.SetActive(true);
        return strip;
    }

    // The HUD's run timer of a live event (hidden in versus).
    static LiveEventTimer CreateLiveEventTimer(GameObject hud)
    {
        GameObject timerObject = Child("LiveEventTimer", hud);
        timerObject.SetActive(false);
        LiveEventTimer timer = timerObject.AddComponent<LiveEventTimer>();
        timer.timerText = UI<Text>("Time", timerObject);
        timerObject.SetActive(true);
        return timer;
    }

    /// <summary>
    /// A boss-fight event's level: the boss prefab the map names (the Rhino: animator, body, collider, health and
    /// charge arrows; its actions come from the map's boss config), the mode controller with its objective at the
    /// boss's place 15 units ahead of the player's spawn, the HUD's event reward bar (three rewards) and run timer,
    /// and the results screen.
    /// </summary>
    public static void CreateBossFightMode(GameObject level, GameObject hud)
    {
        LiveEventLevelConfig map = GameData.Instance.getEventLevelConfig();
        GameObject boss = EngineHost.CreatePrefab("Rhino");
        boss.AddComponent<Animator>();
        boss.AddComponent<Rigidbody>();
        boss.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 3f);
        HealthHandler bossHealth = boss.AddComponent<HealthHandler>();
        bossHealth.type = HealthType.TYPE_HOSTILE;
        ChargeIndicatorArrows arrows = boss.AddComponent<ChargeIndicatorArrows>();
        arrows.RotateToTargetSpeed = 5f;
        arrows.Arrows = Child("Arrows", boss);
        boss.AddComponent<BossBehaviour>();
        EngineHost.SetResource(map.bossPrefabPath, boss);

        GameObject barObject = Child("BossFightRewardBar", hud);
        barObject.SetActive(false);
        barObject.AddComponent<RectTransform>().sizeDelta = new Vector2(400f, 40f);
        BossFightEventRewardProgressBar bar = barObject.AddComponent<BossFightEventRewardProgressBar>();
        bar.fillbar = UI<Image>("Fill", barObject);
        bar.fillbar.GetComponent<RectTransform>().sizeDelta = new Vector2(400f, 40f);
        for (int i = 0; i < 3; i++)
        {
            RewardProgressBar.RewardContainer container = new RewardProgressBar.RewardContainer();
            container.rewardContainer = Child("Reward" + i, barObject);
            container.rewardContainer.AddComponent<RectTransform>().sizeDelta = new Vector2(60f, 60f);
            container.rewardBG = UI<Image>("Background", container.rewardContainer);
            container.rewardIcon = UI<Image>("Icon", container.rewardContainer);
            container.checkmark = Child("Checkmark", container.rewardContainer);
            container.checkmark.SetActive(false);
            container.archievedParticle = Child("Achieved", container.rewardContainer);
            container.archievedParticle.SetActive(false);
            bar.rewardContainers.Add(container);
        }
        barObject.SetActive(true);
        LiveEventTimer timer = CreateLiveEventTimer(hud);

        GameObject mode = Child("BossFightMode", level);
        mode.SetActive(false);
        mode.transform.position = level.GetComponent<LevelGenerator>()._spawns[0].transform.position + Vector3.forward * 15f;
        mode.transform.rotation = Quaternion.LookRotation(Vector3.back);
        mode.AddComponent<BossFightEventObjectiveHandler>();
        mode.AddComponent<BossFightEventController>().rewardProgressBar = bar;
        mode.SetActive(true);

        LiveEventResultsScreen results = CreateLiveEventResultsScreen(hud);
        results.liveEventTimer = timer;
        results.GetComponent<LiveEventSendLeaderboardScore>().liveEventTimer = timer;
        level.GetComponent<LevelController>().liveEventResultsScreen = results;
    }

    /// <summary>Ground layer of the live-event maps: ghosts (re)spawn where a cast down hits it.</summary>
    public const int TerrainLayer = 8;

    static LiveEventTopPlayers CreateBoard(string name, GameObject parent)
    {
        GameObject boardObject = Child(name, parent);
        boardObject.SetActive(false);
        LiveEventTopPlayers board = boardObject.AddComponent<LiveEventTopPlayers>();
        board.stateColors = new[] { new Color(0f, 1f, 0f), Color.white, Color.red };
        board.scoresToSpawn = 6;
        board.canDownloadLeaderborad = false;
        board.tittleObject = Child("Title", boardObject);
        board.tittleObjectText = UI<Text>("Text", board.tittleObject);
        GameObject row = EngineHost.CreatePrefab("BoardRow");
        board.scorePrefab = row.AddComponent<LiveEventTopPlayerObject>();
        board.scorePrefab.nick = UI<Text>("Nick", row);
        board.scorePrefab.score = UI<Text>("Score", row);
        board.scorePrefab.positionText = UI<Text>("Position", row);
        board.scorePrefab.deathImage = Child("Dead", row);
        board.scorePrefab.circle = UI<Image>("Circle", row);
        boardObject.SetActive(true);
        return board;
    }

    static LiveEventTeamPanel CreateTeamPanel(string name, GameObject parent)
    {
        LiveEventTeamPanel panel = Child(name, parent).AddComponent<LiveEventTeamPanel>();
        panel.containerTransform = panel.transform;
        panel.portraitPrefab = EngineHost.CreatePrefab("Portrait");
        LiveEventPlayerPortrait portrait = panel.portraitPrefab.AddComponent<LiveEventPlayerPortrait>();
        // One colour per team id a versus or coop team can have (0 to 15).
        portrait.teamColor = new Color[16];
        portrait.nameColors = new[] { Color.white, new Color(0f, 1f, 0f) };
        portrait.playerImage = UI<Image>("Class", panel.portraitPrefab);
        portrait.hpBarImage = UI<Image>("Health", panel.portraitPrefab);
        portrait.bgImage = UI<Image>("Back", panel.portraitPrefab);
        portrait.playerName = UI<Text>("Name", panel.portraitPrefab);
        portrait.deathImage = Child("Dead", panel.portraitPrefab);
        portrait.playerCircleImage = Child("Circle", panel.portraitPrefab);
        return panel;
    }

    // The live event's results screen, hidden until the run ends: victory panel, failure screen, results panel
    // with the scores, the rewards bar and rank points, the league board the score is sent to, and the buttons.
    static LiveEventResultsScreen CreateLiveEventResultsScreen(GameObject hud)
    {
        GameObject screen = Child("LiveEventResultsScreen", hud);
        screen.SetActive(false);
        LiveEventResultsScreen results = screen.AddComponent<LiveEventResultsScreen>();
        screen.AddComponent<PlayMusic>().enabled = false;
        results.victoryPanel = UI<Button>("VictoryPanel", screen).gameObject;
        results.victoryPanel.AddComponent<CanvasGroup>();
        Child("Particles", results.victoryPanel).AddComponent<ParticleSystem>();
        results.victoryPanel.SetActive(false);
        results.failureScreen = Child("FailureScreen", screen).AddComponent<FailureScreenHandler>();
        results.failureScreen.reviveButtons = Child("ReviveButtons", results.failureScreen.gameObject);
        results.resultsPanel = UI<RectTransform>("ResultsPanel", screen).gameObject;
        results.resultsPanel.SetActive(false);
        GameObject panel = results.resultsPanel;
        results.leaderboardsPopup = Child("LeaderboardsPopup", screen);
        results.chestOpeningPanel = Child("ChestOpening", screen).AddComponent<ChestOpeningPanelHandler>();
        results.chestOpeningPanel.gameObject.SetActive(false);
        results.failureHeader = Child("FailureHeader", panel);
        results.successHeader = Child("SuccessHeader", panel);
        results.scoresContainer = Child("Scores", panel);
        results.currentScoreContainer = Child("CurrentScore", results.scoresContainer);
        results.currentScore = UI<Text>("Text", results.currentScoreContainer);
        results.bestScoreContainer = Child("BestScore", results.scoresContainer);
        results.bestScore = UI<Text>("Text", results.bestScoreContainer);
        results.newHighScore = Child("NewHighScore", results.scoresContainer);
        results.versusScoreContainer = CreateBoard("VersusScores", panel);
        results.versusScoreContainer.isVersus = false;
        results.bestScoreLabel = UI<Text>("BestScoreLabel", panel);
        results.resultScreenLabelText = UI<Text>("Label", panel);
        results.resultsScreenRewardsProgressBar = Child("Rewards", panel).AddComponent<RewardProgressBar>();
        results.resultsScreenRewardsProgressBar.fillbar = UI<Image>("Fill", results.resultsScreenRewardsProgressBar.gameObject);
        results.rankPointsHandler = Child("RankPoints", panel).AddComponent<RankPointsHandler>();
        results.rankPointsHandler.rankPointsEarnedText = UI<Text>("Earned", results.rankPointsHandler.gameObject);
        results.rankPointsHandler.rankLevelText = UI<Text>("Level", results.rankPointsHandler.gameObject);
        results.rankPointsHandler.rankPointsText = UI<Text>("Points", results.rankPointsHandler.gameObject);
        results.rankPointsEarnedContainer = results.rankPointsHandler.rankPointsEarnedText.gameObject;
        results.LeaderboardsContainer = UI<RectTransform>("Leaderboards", panel);
        results.leaderboardsFinishInfo = Child("FinishInfo", results.LeaderboardsContainer.gameObject);
        results.leaderboardsTournamentOverInfo = Child("TournamentOver", results.LeaderboardsContainer.gameObject);
        results.leaderboardsPanel = CreateLeaderboard(results.LeaderboardsContainer.gameObject);
        results.backToMenuButton = UI<Button>("BackToMenu", panel).gameObject;
        results.repeatButton = UI<Button>("Repeat", panel).gameObject;
        results.continueButton = UI<Button>("Continue", panel).gameObject;
        results.objectsToHide = new List<GameObject> { GameObject.Find("ActionButtons") };

        LiveEventSendLeaderboardScore send = screen.AddComponent<LiveEventSendLeaderboardScore>();
        send.leaderboardHandler = CreateLeaderboard(results.leaderboardsPopup);
        send.leaderboardsResultPopup = results.leaderboardsPopup;
        send.leaderboardsResultPopupScript = results.leaderboardsPopup.AddComponent<LeaderboardsResultPopup>();
        send.leaderboardsResultPopupScript.leaderboardHandler = send.leaderboardHandler;
        send.leaderboardsResultPopupScript.scoreObject = Child("Score", results.leaderboardsPopup);
        send.leaderboardsResultPopupScript.currentScore = UI<Text>("Text", send.leaderboardsResultPopupScript.scoreObject);
        send.leaderboardsResultPopupScript.scoreMiddelObject = Child("ScoreMiddle", results.leaderboardsPopup);
        send.leaderboardsResultPopupScript.scoreMiddel = UI<Text>("Text", send.leaderboardsResultPopupScript.scoreMiddelObject);
        send.leaderboardsTournamentOverInfo = results.leaderboardsTournamentOverInfo;
        send.continueButton = results.continueButton.AddComponent<DelayedButton>();
        send.continueButtonImage = results.continueButton.AddComponent<Image>();
        send.continueButtonImageTop = UI<Image>("Top", results.continueButton);
        return results;
    }

    /// <summary>
    /// A versus (deathmatch) level: the map of the session's live event (its ground, and the power-up items that
    /// VersusModeController places from the map config), the ghost controller and the "Prefabs/Characters/Player"
    /// prefab it spawns ghosts from, the mode controller, the live event's HUD (countdown, match timer, kill board,
    /// kill feed, team portraits, kill reward panel), the action panel and the results screen.
    /// </summary>
    public static void CreateVersusMode(GameObject level, GameObject hud)
    {
        LiveEventLevelConfig map = GameData.Instance.getEventLevelConfig();
        CreateEventGround(map);
        foreach (LiveEventLevelConfig.LevelItem item in map.items)
        {
            EngineHost.SetResource(item.prefabPath, CreateItemPrefab(item.prefabPath));
        }
        EngineHost.SetResource("Prefabs/Characters/Player", CreatePlayerPrefab());
        new GameObject("GhostController").AddComponent<GhostController>();
        level.AddComponent<VersusModeController>();

        GameObject helperObject = Child("LiveEventsHelper", hud);
        helperObject.tag = "LiveEventsHelper";
        LiveEventsInGameHelper helper = helperObject.AddComponent<LiveEventsInGameHelper>();
        helper.topPlayersList = new[] { CreateBoard("TopPlayers", helperObject), CreateBoard("KillBoard", helperObject) };
        helper.VersusTeamPanel = new[] { CreateTeamPanel("TeamPanel0", helperObject), CreateTeamPanel("TeamPanel1", helperObject) };
        helper.killedPlayersTable = CreateKillFeed(helperObject);
        helper.waveClearedPanelHandlerSmall = Child("KillReward", helperObject).AddComponent<WaveClearedPanelHandler>();
        helper.waveClearedPanelHandlerSmall.rewardAmountText = UI<Text>("Amount", helper.waveClearedPanelHandlerSmall.gameObject);
        helper.waveClearedPanelHandlerSmall.killedPlayerText = UI<Text>("Killed", helper.waveClearedPanelHandlerSmall.gameObject);
        helper.waveClearedPanelHandlerSmall.gameObject.SetActive(false);
        helper.coopFullScreenCountDownHandler = Child("CountDown", helperObject).AddComponent<FullScreenCountDownHandler>();
        helper.coopFullScreenCountDownHandler.counterText = UI<Text>("Counter", helper.coopFullScreenCountDownHandler.gameObject);

        VersusTimer timer = Child("VersusTimer", hud).AddComponent<VersusTimer>();
        timer.timerText = UI<Text>("Time", timer.gameObject);
        timer.timerFill = UI<Image>("Fill", timer.gameObject);
        timer.FillmageRef = timer.timerFill;
        timer.timerTextCanvasGroup = timer.gameObject.AddComponent<CanvasGroup>();
        timer.FullScreenCountDownHandlerRef = helper.coopFullScreenCountDownHandler;
        timer.FullTimeColor = new Color(0f, 1f, 0f);
        timer.MidTimeColor = new Color(1f, 0.92f, 0.016f);
        timer.EndTimeColor = Color.red;

        Child("IngameActionPanel", hud).AddComponent<IngameActionPanel>().actionButtons = GameObject.Find("ActionButtons");
        // The live events' run timer; it hides itself in versus, whose score is the kills.
        LiveEventTimer runTimer = Child("LiveEventTimer", level).AddComponent<LiveEventTimer>();
        runTimer.timerText = UI<Text>("Time", runTimer.gameObject);
        LiveEventResultsScreen results = CreateLiveEventResultsScreen(hud);
        results.liveEventTimer = runTimer;
        results.GetComponent<LiveEventSendLeaderboardScore>().liveEventTimer = runTimer;
        level.GetComponent<LevelController>().liveEventResultsScreen = results;
    }

    // The prefab the ghosts are copies of: the player's parts, with its name over its head.
    static GameObject CreatePlayerPrefab()
    {
        GameObject prefab = EngineHost.CreatePrefab("Player");
        prefab.AddComponent<CapsuleCollider>().radius = 0.5f;
        prefab.AddComponent<ThirdPersonCharacter>();
        prefab.AddComponent<TapToMove>().speed = 5f;
        PlayerHealthHandler health = prefab.AddComponent<PlayerHealthHandler>();
        health.type = HealthType.TYPE_FRIENDLY;
        health.healthBase = 100f;
        prefab.AddComponent<PlayerSkillsData>();
        PlayerShootingHandler shooting = prefab.AddComponent<PlayerShootingHandler>();
        shooting._overheatHandler.OverheatWeaponTemperature = 100f;
        shooting._overheatHandler.HeatPerShot = 5f;
        shooting._overheatHandler.CoolingPerSecond = 25f;
        prefab.AddComponent<PlayerLevelupHandler>();
        prefab.AddComponent<IngameTextHandler>().textBase = UI<Text>("PlayerText", prefab);
        PlayerController controller = prefab.AddComponent<PlayerController>();
        controller.playerNameText = UI<Text>("PlayerName", prefab);
        controller.objectiveIndicator = UI<Image>("ObjectiveIndicator", prefab);
        return prefab;
    }

    // An item of the map: its kind is named in its path (ItemHealth, ItemDamage, ItemSpeed, else ItemCooldownReset).
    static GameObject CreateItemPrefab(string path)
    {
        GameObject prefab = EngineHost.CreatePrefab(path.Substring(path.LastIndexOf('/') + 1));
        prefab.AddComponent<CapsuleCollider>().radius = 0.5f;
        RespawnableItem item = path.Contains("ItemHealth") ? prefab.AddComponent<ItemHealth>()
            : path.Contains("ItemDamage") ? prefab.AddComponent<ItemDamage>()
            : path.Contains("ItemSpeed") ? (RespawnableItem)prefab.AddComponent<ItemSpeed>()
            : prefab.AddComponent<ItemCooldownReset>();
        item.isPowerUpItem = !(item is ItemHealth);
        item.itemSpawnBeaconPrefabPath = string.Empty;
        return prefab;
    }

    static LiveEventPlayerKillShowHandler CreateKillFeed(GameObject parent)
    {
        GameObject feedObject = Child("KillFeed", parent);
        feedObject.SetActive(false);
        LiveEventPlayerKillShowHandler feed = feedObject.AddComponent<LiveEventPlayerKillShowHandler>();
        GameObject tile = EngineHost.CreatePrefab("KillTile");
        feed.tilePrefab = tile.AddComponent<LiveEventPlayerKillTileHandler>();
        feed.tilePrefab.attackerText = UI<Text>("Attacker", tile);
        feed.tilePrefab.targetText = UI<Text>("Target", tile);
        feed.tilePrefab.canvasGroup = tile.AddComponent<CanvasGroup>();
        feed.tilePrefab.teamColors = new[] { new Color(0f, 1f, 0f), Color.red };
        feed.tilePrefab.killSourceImage = UI<Image>("Source", tile);
        feedObject.SetActive(true);
        return feed;
    }

    static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    static T UI<T>(string name, GameObject parent) where T : Component
    {
        GameObject child = Child(name, parent);
        child.AddComponent<RectTransform>();
        return child.AddComponent<T>();
    }
}
