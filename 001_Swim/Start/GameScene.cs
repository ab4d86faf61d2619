// The "Game" scene as the start plays it: a campaign mission's level. In Unity the scene file holds these objects
// and the mission's prefab holds its objective; this class creates them and sets the fields the scene sets.
using System.Collections.Generic;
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

        if (GameData.Instance.isLiveEventVersus()) CreateVersusMode(level, hud);

        Mission mission = GameData.Instance.GetCurrentMission();
        if (mission != null)
        {
            mission.Objectives = new List<Objective> { CreateCaptureArea(spawn.transform.position) };
        }
        level.SetActive(true);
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

    /// <summary>Ground layer of the live-event maps: ghosts (re)spawn where a cast down hits it.</summary>
    public const int TerrainLayer = 8;

    /// <summary>
    /// A versus (deathmatch) level: the map of the session's live event (its ground, and the power-up items that
    /// VersusModeController places from the map config), the ghost controller and the "Prefabs/Characters/Player"
    /// prefab it spawns ghosts from, the mode controller, the live event's HUD (countdown, match timer, kill board,
    /// kill feed, team portraits, kill reward panel), the action panel and the results screen.
    /// </summary>
    public static void CreateVersusMode(GameObject level, GameObject hud)
    {
        LiveEventLevelConfig map = GameData.Instance.getEventLevelConfig();
        LayerMask.SetLayerName(TerrainLayer, "TerrainPlane");
        GameObject ground = new GameObject("Terrain") { layer = TerrainLayer };
        ground.transform.position = new Vector3(map.mapSize.x / 2f, -0.1f, map.mapSize.y / 2f);
        ground.AddComponent<BoxCollider>().size = new Vector3(map.mapSize.x, 0.2f, map.mapSize.y);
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
        level.GetComponent<LevelController>().liveEventResultsScreen = CreateLiveEventResultsScreen(hud, runTimer);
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

    // The live event's results screen, hidden until the run ends: victory panel, failure screen, results panel
    // with the scores, the rewards bar and rank points, the league board the score is sent to, and the buttons.
    static LiveEventResultsScreen CreateLiveEventResultsScreen(GameObject hud, LiveEventTimer runTimer)
    {
        GameObject screen = Child("LiveEventResultsScreen", hud);
        screen.SetActive(false);
        LiveEventResultsScreen results = screen.AddComponent<LiveEventResultsScreen>();
        results.liveEventTimer = runTimer;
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
        send.liveEventTimer = runTimer;
        send.leaderboardHandler = CreateLeaderboard(results.leaderboardsPopup);
        send.leaderboardsResultPopup = results.leaderboardsPopup;
        send.leaderboardsResultPopupScript = results.leaderboardsPopup.AddComponent<LeaderboardsResultPopup>();
        send.leaderboardsResultPopupScript.leaderboardHandler = send.leaderboardHandler;
        send.leaderboardsResultPopupScript.liveEventTimer = runTimer;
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

    static LeaderboardHandler CreateLeaderboard(GameObject parent)
    {
        GameObject boardObject = Child("Leaderboard", parent);
        LeaderboardHandler board = boardObject.AddComponent<LeaderboardHandler>();
        board.LocalLeaderboardParent = Child("Local", boardObject);
        board.LocalLeaderboardPrefab = EngineHost.CreatePrefab("LocalLeaderboard");
        LocalLeaderboardHandler local = board.LocalLeaderboardPrefab.AddComponent<LocalLeaderboardHandler>();
        local.contentPanel = UI<RectTransform>("Content", board.LocalLeaderboardPrefab).transform;
        board.Throbber = Child("Throbber", boardObject);
        return board;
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
