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
        if (GameData.Instance.isHordeSession()) CreateHordeMode(level, hud);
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
        results.chestOpeningPanel = Child("ChestOpeningPanel", screen).AddComponent<ChestOpeningPanelHandler>();
        results.chestOpeningPanel.gameObject.SetActive(false);

        results.leaderboardsPopup = Child("LeaderboardsPopup", screen);
        results.leaderboardsPopup.SetActive(false);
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
        local.contentPanel = Child("Content", handler.LocalLeaderboardPrefab).transform;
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
