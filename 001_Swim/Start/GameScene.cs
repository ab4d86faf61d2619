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
        if (GameData.Instance.isLiveEventSession()) controller.liveEventResultsScreen = CreateLiveEventResults(level, hud);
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
