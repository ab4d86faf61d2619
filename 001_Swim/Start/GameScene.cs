// The "Game" scene as the start plays it: a campaign mission's level. In Unity the scene file holds these objects
// and the mission's prefab holds its objective; this class creates them and sets the fields the scene sets.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;
using static SceneParts;

public static class GameScene
{
    /// <summary>How long the intro ship's fly-in lasts before its clip fires ActivateRotation.</summary>
    const float IntroFlyInSeconds = 10f;
    /// <summary>
    /// The player's attack as the player's prefab holds it: a ranged shot with the active weapon's bullet, from a muzzle
    /// 1.3 ahead (past the body's 0.5 and the bullet's box, up to 0.71 from its centre when turned).
    /// </summary>
    const string PlayerAttack = "{\"_specs\": {\"damage\": 12, \"range\": 8, \"isMeleeAttack\": false, \"attackInterval\": 0.3, \"bulletSpeed\": 20}, \"muzzleDistance\": 1.3}";

    /// <summary>
    /// The level: its controller with the enemy spawner, spawn points and music; the player; the HUD and screens;
    /// and the current mission's objectives and star conditions, as its data names them. A new player's first load
    /// builds only the intro.
    /// </summary>
    public static void Create()
    {
        // A new player's first mission opens with the intro alone; its end loads this scene again for the mission.
        if (CreateIntro()) return;
        GameObject level = new GameObject("LevelController");
        level.SetActive(false);
        level.AddComponent<LevelInfo>();
        Spawner(level.AddComponent<EnemySpawner>());
        level.AddComponent<CollectibleSourcesPoolHandler>();
        // The kills' coins and gems and the versus map's items lie on their own layer, which the project's collision
        // matrix keeps off Default: shots pass them, and they are picked up by distance.
        Physics.IgnoreLayerCollision(PickupLayer, 0);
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
        UI<Button>("PauseButton", hud).onClick.AddListener(controller.pauseScreen.togglePause);
        UI<Button>("ResumeButton", controller.pauseScreen.pausePanel).onClick.AddListener(controller.pauseScreen.togglePause);
        controller.popupScreen = Child("Popup", hud).AddComponent<PopupHandler>();
        controller.healthBarPrefab = Child("HealthBar", hud).AddComponent<HealthBarElement>();
        controller.durationElement = Child("Duration", hud).AddComponent<DurationElement>();
        controller.durationElement.fillImage = UI<Image>("Fill", controller.durationElement.gameObject);
        controller.crystalsCounter = Child("CrystalsCounter", hud).AddComponent<CrystalsGameplayHandler>();
        controller.crystalsCounter.crystalsText = UI<Text>("Crystals", controller.crystalsCounter.gameObject);
        controller.hcCounter = Child("GemsCounter", hud).AddComponent<CurrencyGameplayHandler>();
        controller.resultsScreen = CreateResultsScreen(hud);
        controller.skillSlotsBase = CreateSkillSlots(hud, controller.player);
        CreateKeyboardInput(level, controller.skillSlotsBase);
        Child("Joystick", hud).AddComponent<JoystickHandler>();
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
            // A boss mission's objective is its boss.
            // The mission is one asset across loads: each load places its own objectives (or boss) afresh.
            if (GameData.Instance.isBossLevel(GameData.Instance.getSessionLevel())) mission.Objectives = new List<Objective> { CreateCampaignBoss(spawn.transform.position + Vector3.forward * 15f) };
            else foreach (Objective objective in mission.Objectives) objective.Handler = CreateObjective(objective);
            CreateObjectivesTracker(missions.ObjectivesTracker);
            // The star scripts are shared by the missions; each checks against this mission's value.
            foreach (StarCondition star in mission.starConditionsList) star.setStarConditionValue();
            CreateCutscene(controller, hud);
        }
        if (!GameData.Instance.isLiveEventSession())
        {
            CreateGround(Vector3.zero, new Vector2(200f, 200f));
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

    /// <summary>The horde turret's gun as its prefab holds it: the player's shot, with the pooled bullet.</summary>
    const string TurretAttack = "{\"_specs\": {\"damage\": 12, \"range\": 8, \"isMeleeAttack\": false, \"attackInterval\": 0.3, \"bullet\": \"POOLED_ELECTRIC_BULLET\", \"bulletSpeed\": 20}}";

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
        JsonUtility.FromJsonOverwrite(TurretAttack, turret.AddComponent<TurretShootingHandler>());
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
        results.rankPointsHandler.RankUpPopup = CreateRankUpPopup(screen);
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

        // The popup, closed until Continue, shows the sender's board, which is beside it: sendScore switches the board
        // on, and it stays on while the score's answers are on their way.
        results.leaderboardsPopup = Child("LeaderboardsPopup", screen);
        results.leaderboardsPopup.SetActive(false);
        HordeSendLeaderboardScore sender = screen.AddComponent<HordeSendLeaderboardScore>();
        sender.leaderboardHandler = CreateLeaderboard(screen);
        sender.leaderboardHandler.gameObject.SetActive(false);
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
        JsonUtility.FromJsonOverwrite(PlayerAttack, player.AddComponent<PlayerShootingHandler>());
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

    // The developer shortcuts A, S and D for the HUD's three skill buttons.
    static void CreateKeyboardInput(GameObject level, GameObject slots)
    {
        KeyboardInput keys = Child("KeyboardInput", level).AddComponent<KeyboardInput>();
        keys.skillActionNr1 = slots.transform.GetChild(0).GetComponent<Button>();
        keys.skillActionNr2 = slots.transform.GetChild(1).GetComponent<Button>();
        keys.skillActionNr3 = slots.transform.GetChild(2).GetComponent<Button>();
    }

    // The level's cutscene (it plays on mission 3 until it is completed): the camera it moves, its panel with the
    // skip button (the timeline's end calls startGame too), the stripes, the HUD it hides and the beacon it sends.
    static void CreateCutscene(LevelController controller, GameObject hud)
    {
        GameObject go = new GameObject("Cutscene");
        go.SetActive(false);
        CutsceneController cutscene = go.AddComponent<CutsceneController>();
        cutscene.cutscenesPath = new[] { "Prefabs/Cutscenes/Cutscene1" };
        cutscene.cameraScript = controller.mainCamera.GetComponent<CameraFollow>();
        cutscene.cutscenePanel = Child("CutscenePanel", go);
        cutscene.cutscenePanel.SetActive(false);
        Button skip = UI<Button>("SkipButton", cutscene.cutscenePanel);
        skip.onClick.AddListener(cutscene.startGame);
        skip.onClick.AddListener(() => cutscene.cutscenePanel.SetActive(false));
        cutscene.topStripe = UI<Image>("TopStripe", go).gameObject;
        cutscene.bottomStripe = UI<Image>("BottomStripe", go).gameObject;
        cutscene.objectsToHide = new[] { hud };
        cutscene.playerBeacon = controller.playerBeacon.gameObject;
        go.SetActive(true);
    }

    // The intro, on a new player's first mission once per launch: the ship circling the planet, the beacon it drops,
    // the typed lines, the fader and the screen-wide skip button (two taps); its end starts the first mission again.
    static bool CreateIntro()
    {
        if (GameData.Instance.isLiveEventSession() || GameData.Instance.getHighestCompletedLevel() >= 0 || GameData.Instance.getSessionLevel() != 0 || GameObject.Find("IntroShown") != null)
        {
            return false;
        }
        Object.DontDestroyOnLoad(new GameObject("IntroShown"));
        GameObject ship = new GameObject("IntroShip");
        ship.SetActive(false);
        ship.AddComponent<Animator>();
        IntroShipController intro = ship.AddComponent<IntroShipController>();
        intro.ParentObj = new GameObject("IntroPlanet");
        intro.beaconEffect = EngineHost.CreatePrefab("IntroBeacon");
        GameObject screen = new GameObject("IntroScreen");
        intro.Fader = UI<Image>("Fader", screen).gameObject;
        intro.Fader.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
        intro.introTypewriter = UI<Text>("IntroText", screen).gameObject.AddComponent<Typewriter>();
        intro.skipIntroText = UI<Text>("SkipText", screen);
        intro.AllIntroTexts = new List<GameObject>();
        UI<Button>("SkipIntroButton", screen).onClick.AddListener(intro.skipIntro);
        ship.SetActive(true);
        // The ship's fly-in clip ends with its animation event.
        intro.Invoke("ActivateRotation", IntroFlyInSeconds);
        return true;
    }

    static ResultsScreenHandler CreateResultsScreen(GameObject hud)
    {
        GameObject screen = Child("ResultsScreen", hud);
        ResultsScreenHandler results = screen.AddComponent<ResultsScreenHandler>();
        results.successPanel = Child("Success", screen);
        results.failurePanel = Child("Failure", screen);
        results.coinsText = UI<Text>("Coins", screen);
        results.gemsText = UI<Text>("Gems", screen);
        results.stars = new MissionStarUIHandler[3];
        for (int i = 0; i < results.stars.Length; i++)
        {
            results.stars[i] = Child("Star" + i, screen).AddComponent<MissionStarUIHandler>();
            results.stars[i].StarIndex = i;
            results.stars[i].StarConditionText = UI<Text>("Text", results.stars[i].gameObject);
            results.stars[i].CompletedStar = Child("Completed", results.stars[i].gameObject);
            results.stars[i].EmptyStar = Child("Empty", results.stars[i].gameObject);
        }
        UI<Button>("BackToMenu", screen).onClick.AddListener(results.backToMenu);
        UI<Button>("Repeat", screen).onClick.AddListener(results.repeatMission);
        // Only a completed mission leads on to the next.
        UI<Button>("Continue", results.successPanel).onClick.AddListener(results.continueClicked);
        return results;
    }

    /// <summary>
    /// A live event's results screen (shown by showResults), the one of every mode: the victory panel (a tap shows
    /// the results), the results panel with the score, best score, versus scores, reward bar and rank points (the
    /// rank-up popup with its Continue), the league leaderboard, the result popup with its league board and league
    /// movement and its way back to the menu, the buttons (menu, again, continue), the chest panel, the event's timer
    /// (the mode's run timer), and the score sender beside the screen.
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
        // Beside the screen, which closes when the chest opens.
        results.chestOpeningPanel = Child("ChestOpeningPanel", hud).AddComponent<ChestOpeningPanelHandler>();
        results.chestOpeningPanel.gameObject.SetActive(false);
        UI<Button>("ChestContinue", results.chestOpeningPanel.gameObject).onClick.AddListener(results.chestOpeningPanel.ContinueClicked);
        results.objectsToHide = new List<GameObject> { GameObject.Find("ActionButtons") };
        results.versusScoreContainer = CreateBoard("VersusScores", results.resultsPanel);
        results.versusScoreContainer.isVersus = false;
        // The popup, closed until Continue, shows the sender's board, which is beside it (as on the horde's screen).
        results.leaderboardsPopup = Child("LeaderboardsPopup", screen);
        results.leaderboardsPopup.SetActive(false);
        LeaderboardHandler popupBoard = CreateLeaderboard(screen);
        popupBoard.gameObject.SetActive(false);
        UI<Button>("BackToMenu", results.leaderboardsPopup).onClick.AddListener(results.backToMenu);
        results.backToMenuButton = UI<Button>("BackToMenuButton", results.resultsPanel).gameObject;
        results.backToMenuButton.GetComponent<Button>().onClick.AddListener(results.backToMenu);
        results.repeatButton = UI<Button>("RepeatButton", results.resultsPanel).gameObject;
        results.repeatButton.GetComponent<Button>().onClick.AddListener(results.repeatMission);
        results.continueButton = UI<Button>("ContinueButton", results.resultsPanel).gameObject;
        results.continueButton.GetComponent<Button>().onClick.AddListener(results.continueClicked);
        LiveEventsMenu.Fill(results);
        screen.AddComponent<PlayMusic>().enabled = false;
        results.rankPointsHandler.RankUpPopup = CreateRankUpPopup(screen);

        LiveEventSendLeaderboardScore sender = screen.AddComponent<LiveEventSendLeaderboardScore>();
        sender.liveEventTimer = results.liveEventTimer;
        sender.leaderboardHandler = popupBoard;
        sender.leaderboardsResultPopup = results.leaderboardsPopup;
        sender.leaderboardsResultPopupScript = results.leaderboardsPopup.AddComponent<LeaderboardsResultPopup>();
        sender.leaderboardsResultPopupScript.liveEventTimer = results.liveEventTimer;
        sender.leaderboardsResultPopupScript.leaderboardHandler = popupBoard;
        LiveEventsMenu.Fill(sender.leaderboardsResultPopupScript);
        sender.leaderboardsTournamentOverInfo = results.leaderboardsTournamentOverInfo;
        sender.continueButton = results.continueButton.AddComponent<DelayedButton>();
        LiveEventsMenu.Fill(sender);
        return results;
    }

    // The HUD's list of the mission's objectives and the stars not won yet: the headers, the template row (an
    // objective's or a star condition's), and the tap that shows or hides the list.
    static void CreateObjectivesTracker(GameObject go)
    {
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        ObjectivesTracker tracker = go.AddComponent<ObjectivesTracker>();
        tracker.MandatoryObjectivesHeader = UI<ObjectiveDisplay>("MandatoryHeader", go);
        tracker.MandatoryObjectivesHeader.ObjectiveName = UI<Text>("Name", tracker.MandatoryObjectivesHeader.gameObject);
        tracker.OptionalObjectivesHeader = UI<ObjectiveDisplay>("OptionalHeader", go);
        tracker.OptionalObjectivesHeader.ObjectiveName = UI<Text>("Name", tracker.OptionalObjectivesHeader.gameObject);
        tracker.StarConditionsHeader = Child("StarsHeader", go);
        tracker.HideArrow = UI<RectTransform>("HideArrow", go);
        GameObject row = Child("Row", go);
        row.SetActive(false);
        row.AddComponent<RectTransform>();
        ObjectiveDisplay display = row.AddComponent<ObjectiveDisplay>();
        row.AddComponent<StarConditionHandler>();
        display.ObjectiveProgress = UI<Image>("Progress", row);
        display.ObjectiveName = UI<Text>("Name", row);
        display.Checkmark = UI<Image>("Checkmark", row);
        display.ObjectiveColor = UI<Image>("Color", row);
        display.ObjectiveCompleteEffect = Child("CompleteEffect", row);
        display.ObjectiveCompleteEffect.SetActive(false);
        row.SetActive(true);
        tracker.TemplateDisplay = row;
        go.AddComponent<Button>().onClick.AddListener(tracker.ToggleHidingObjectives);
        go.SetActive(true);
    }

    // A mission's objective: a copy of its prefab (the objective with the values its file holds) at its place. The
    // prefab's other parts, which are art in Unity, are added to it once: the spawner, the text, the circle, the UI
    // images its fields name, and what each kind shows, defends or drops.
    static IObjectiveHandler CreateObjective(Objective objective)
    {
        GameObject prefab = objective.Prefab;
        if (prefab.GetComponent<EnemySpawner>() == null)
        {
            prefab.AddComponent<EnemySpawner>();
            prefab.AddComponent<IngameTextHandler>().textBase = UI<Text>("ObjectiveText", prefab);
            Child("Circle", prefab).AddComponent<ObjectiveCircle>().Radius = 5f;
            MonoBehaviour handler = (MonoBehaviour)prefab.GetComponent<IObjectiveHandler>();
            foreach (FieldInfo field in handler.GetType().GetFields())
            {
                if (field.FieldType == typeof(Image) && field.GetValue(handler) == null) field.SetValue(handler, UI<Image>(field.Name, prefab));
            }
            CompleteObjectivePrefab(handler);
        }
        GameObject copy = Object.Instantiate(prefab, objective.Position, Quaternion.identity);
        Spawner(copy.GetComponent<EnemySpawner>());
        return copy.GetComponent<IObjectiveHandler>();
    }

    static void CompleteObjectivePrefab(MonoBehaviour handler)
    {
        GameObject prefab = handler.gameObject;
        if (handler is ObjectiveCaptureArea)
        {
            ((ObjectiveCaptureArea)handler).expCurve = new AnimationCurve();
            ((ObjectiveCaptureArea)handler).collidersDisabledOnComplete = new Collider[0];
        }
        if (handler is ObjectiveActivateAirDrop)
        {
            ObjectiveActivateAirDrop drop = (ObjectiveActivateAirDrop)handler;
            drop.ProgressBar = Child("ProgressBar", prefab);
            drop.EscapePod = Child("EscapePod", prefab);
            drop.Doors = new GameObject[0];
            drop.RoboBuddy = EngineHost.CreatePrefab("RoboBuddy");
            drop.RoboBuddy.AddComponent<RobotFriendController>();
            drop.RoboBuddy.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
            drop.SpawnEffect = EngineHost.CreatePrefab("SpawnEffect");
            drop.ExplosionEffect = EngineHost.CreatePrefab("ExplosionEffect");
            prefab.AddComponent<CapsuleCollider>().radius = 4f;
        }
        if (handler is ObjectiveDefendTarget)
        {
            // The targets: one, or a charger each side for the chargers; their health bars, wrecks and explosions.
            int targets = handler is ObjectiveDefendChargers ? 2 : 1;
            HealthHandler[] health = new HealthHandler[targets];
            AttackTarget[] attack = new AttackTarget[targets];
            ParticleSystem[] explosions = new ParticleSystem[targets];
            GameObject[] wrecks = new GameObject[targets];
            Image[] bars = new Image[targets];
            for (int i = 0; i < targets; i++)
            {
                GameObject target = Child("Target" + i, prefab);
                target.transform.localPosition = new Vector3(2f * i - (targets - 1), 0f, 0f);
                health[i] = target.AddComponent<HealthHandler>();
                health[i].type = HealthType.TYPE_FRIENDLY;
                health[i].healthBase = 100f;
                attack[i] = target.AddComponent<AttackTarget>();
                attack[i].defaultPriority = 5;
                explosions[i] = Child("Explosion", target).AddComponent<ParticleSystem>();
                wrecks[i] = Child("Wreck", target);
                wrecks[i].SetActive(false);
                bars[i] = UI<Image>("HealthBar", target);
            }
            ((ObjectiveDefendTarget)handler).healthBase = bars;
            FieldInfo[] fields = { typeof(ObjectiveDefendTarget).GetField("_healthHandler", BindingFlags.Instance | BindingFlags.NonPublic), typeof(ObjectiveDefendTarget).GetField("_attackTarget", BindingFlags.Instance | BindingFlags.NonPublic), typeof(ObjectiveDefendTarget).GetField("_explosionEffect", BindingFlags.Instance | BindingFlags.NonPublic), typeof(ObjectiveDefendTarget).GetField("_destroyedEffect", BindingFlags.Instance | BindingFlags.NonPublic) };
            object[] values = { health, attack, explosions, wrecks };
            for (int i = 0; i < fields.Length; i++) fields[i].SetValue(handler, values[i]);
        }
        if (handler is ObjectiveDefendChargers)
        {
            ((ObjectiveDefendChargers)handler).chargingEffects = new GameObject[0];
        }
        if (handler is ObjectiveDestroyPoisonousFactory)
        {
            ((ObjectiveDestroyPoisonousFactory)handler).particlesDisabledOnComplete = new ParticleSystem[0];
            ((ObjectiveDestroyPoisonousFactory)handler).objectsEnabledOnComplete = new GameObject[0];
            ((ObjectiveDestroyPoisonousFactory)handler).ModelAnimator = Child("Model", prefab).AddComponent<Animator>();
            prefab.AddComponent<BoxCollider>().size = new Vector3(3f, 3f, 3f);
        }
        if (handler is ObjectiveDestroySwarm)
        {
            ((ObjectiveDestroySwarm)handler).nestPrefab = Child("Nest", prefab);
            ((ObjectiveDestroySwarm)handler).nestColapsedPrefab = Child("NestCollapsed", prefab);
            ((ObjectiveDestroySwarm)handler).nestColapsedPrefab.SetActive(false);
            // The swarm is one wave: the size CoopEnemySpawner, "taken from Spawner", gives a wave by default.
            prefab.GetComponent<EnemySpawner>().enemiesToSpawn = 3;
        }
        if (handler is ObjectiveCrystals)
        {
            // The other piles are copies of this prefab.
            ((ObjectiveCrystals)handler).objectiveCrystalsPrefab = prefab;
        }
    }

    // A live event map's ground: one terrain box over the map's size, on the layer ghosts and drops ray-cast for.
    static void CreateEventGround(LiveEventLevelConfig map)
    {
        CreateGround(new Vector3(map.mapSize.x / 2f, 0f, map.mapSize.y / 2f), map.mapSize);
    }

    // A level's ground: one terrain box, on the layer ghosts and drops ray-cast for and mines arm on.
    static void CreateGround(Vector3 center, Vector2 size)
    {
        LayerMask.SetLayerName(TerrainLayer, "TerrainPlane");
        GameObject ground = new GameObject("Terrain") { layer = TerrainLayer };
        ground.transform.position = center + new Vector3(0f, -0.1f, 0f);
        ground.AddComponent<BoxCollider>().size = new Vector3(size.x, 0.2f, size.y);
    }

    // An enemy spawner of the level or an objective: the planet's enemies, as the scene sets them.
    static void Spawner(EnemySpawner spawner)
    {
        EnemyConfig.initialize();
        spawner.enemies = EnemyConfig.getEnemyIdsOnPlanet(GameData.Instance.getSessionPlanet(), GameData.Instance.getSessionLevel());
        spawner.spawnInterval = 3f;
        spawner.spawnRadius = 15f;
    }

    /// <summary>
    /// A campaign boss mission's boss, the Rhino with the campaign's boss fight for this mission; killing it is the
    /// mission's objective.
    /// </summary>
    static Objective CreateCampaignBoss(Vector3 position)
    {
        GameObject boss = new GameObject("Rhino");
        boss.SetActive(false);
        boss.transform.position = position;
        boss.transform.rotation = Quaternion.LookRotation(Vector3.back);
        AddRhinoParts(boss);
        boss.GetComponent<HealthHandler>().healthBase = 300f;
        boss.GetComponent<HealthHandler>().useGenericDeath = true;
        boss.GetComponent<BossBehaviour>().BossFightConfig = GameData.Instance.getCampaign().GetBossFightConfig(GameData.Instance.getSessionLevel() + 1);
        boss.AddComponent<BossEnemyHandler>();
        Objective objective = new Objective();
        objective.Handler = boss.AddComponent<ObjectiveDestroyTarget>();
        boss.SetActive(true);
        return objective;
    }

    // The Rhino's parts: animator, body, health, the charge arrows and the behaviour that runs its boss fight.
    static void AddRhinoParts(GameObject boss)
    {
        boss.AddComponent<Animator>();
        boss.AddComponent<Rigidbody>();
        boss.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 3f);
        boss.AddComponent<HealthHandler>().type = HealthType.TYPE_HOSTILE;
        ChargeIndicatorArrows arrows = boss.AddComponent<ChargeIndicatorArrows>();
        arrows.RotateToTargetSpeed = 5f;
        arrows.Arrows = Child("Arrows", boss);
        boss.AddComponent<BossBehaviour>();
    }

    /// <summary>
    /// A coop event's level: the map's ground, the ghost controller that brings the matched teammates in, and the
    /// generator the enemies go for (tagged "CoopGenerator", its health switched on when the first wave starts); the
    /// mode controller with its objective, the enemy spawner prefab it places at the map's spawners (their capsules are
    /// the map's art) and the revive circle it puts on each player; the live event's HUD (the coop canvas with the
    /// generator's bar and the revive screen, the wave reward strip, the team panel, the wave reward panel, the
    /// countdown); the run timer and the results screen are the live events' common ones.
    /// </summary>
    public static void CreateCoopMode(GameObject level, GameObject hud)
    {
        LiveEventLevelConfig map = GameData.Instance.getEventLevelConfig();
        CreateEventGround(map);
        // The teammates the coop tile matched come down in their beacons as ghosts.
        EngineHost.SetResource("Prefabs/Characters/Player", CreatePlayerPrefab());
        new GameObject("GhostController").AddComponent<GhostController>();

        LayerMask.SetLayerName(PlayerOnlyLayer, "ColliderPlayerOnly");
        GameObject generator = new GameObject("Generator") { layer = PlayerOnlyLayer };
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

        GameObject mode = Child("CoopMode", level);
        mode.SetActive(false);
        mode.AddComponent<CoopEventObjectiveHandler>();
        CoopEventController coop = mode.AddComponent<CoopEventController>();
        coop.ReviveCirclePrefab = EngineHost.CreatePrefab("ReviveCircle");
        coop.ReviveCirclePrefab.AddComponent<RevivePlayerHandler>().progressFill = UI<Image>("Fill", coop.ReviveCirclePrefab);
        coop.hordeSpawnerPrefab = EngineHost.CreatePrefab("CoopEnemySpawner").AddComponent<CoopEnemySpawner>();
        mode.SetActive(true);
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

    /// <summary>
    /// A boss-fight event's level: the boss prefab the map names (the Rhino: animator, body, collider, health and
    /// charge arrows; its actions come from the map's boss config), the mode controller with its objective at the
    /// boss's place 15 units ahead of the player's spawn, and the HUD's event reward bar (three rewards); the run
    /// timer and the results screen are the live events' common ones.
    /// </summary>
    public static void CreateBossFightMode(GameObject level, GameObject hud)
    {
        LiveEventLevelConfig map = GameData.Instance.getEventLevelConfig();
        GameObject boss = EngineHost.CreatePrefab("Rhino");
        AddRhinoParts(boss);
        EngineHost.SetResource(map.bossPrefabPath, boss);

        GameObject barObject = Child("BossFightRewardBar", hud);
        barObject.SetActive(false);
        barObject.AddComponent<RectTransform>().sizeDelta = new Vector2(400f, 40f);
        BossFightEventRewardProgressBar bar = barObject.AddComponent<BossFightEventRewardProgressBar>();
        bar.fillbar = UI<Image>("Fill", barObject);
        bar.fillbar.GetComponent<RectTransform>().sizeDelta = new Vector2(400f, 40f);
        RewardContainers(bar);
        barObject.SetActive(true);

        GameObject mode = Child("BossFightMode", level);
        mode.SetActive(false);
        mode.transform.position = level.GetComponent<LevelGenerator>()._spawns[0].transform.position + Vector3.forward * 15f;
        mode.transform.rotation = Quaternion.LookRotation(Vector3.back);
        mode.AddComponent<BossFightEventObjectiveHandler>();
        mode.AddComponent<BossFightEventController>().rewardProgressBar = bar;
        mode.SetActive(true);
    }

    /// <summary>Ground layer of the live-event maps: ghosts (re)spawn where a cast down hits it.</summary>
    public const int TerrainLayer = 8;
    /// <summary>The coop generator's layer, of colliders for players only: the ghosts' line of sight passes it to the enemies at it.</summary>
    public const int PlayerOnlyLayer = 9;
    /// <summary>The layer of the pickups' prefabs (<c>Prefabs/Pooled/POOLED_COLLECTIBLE_*</c>) and the versus map's items.</summary>
    public const int PickupLayer = 10;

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

    /// <summary>
    /// A versus (deathmatch) level: the map of the session's live event (its ground, and the power-up items that
    /// VersusModeController places from the map config), the ghost controller and the "Prefabs/Characters/Player"
    /// prefab it spawns ghosts from, the mode controller, the live event's HUD (countdown, match timer, kill board,
    /// kill feed, team portraits, kill reward panel) and the action panel; the results screen is the common one.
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
        JsonUtility.FromJsonOverwrite(PlayerAttack, shooting);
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
        prefab.layer = PickupLayer;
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
}
