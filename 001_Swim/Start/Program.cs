// The start: plays Unity's part. In Unity the game starts by loading its first scene, whose objects create the
// game's core; this program creates those objects, loads the main menu as the game does, steps frames at a fixed
// rate and hands each line typed on standard input to the game's developer console. End of input ends it.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Swim.Social;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static SceneParts;

public static class Program
{
    public const float FrameSeconds = 1f / 30f;

    public static int Main(string[] args)
    {
        Run(Console.In, true, args.Length > 0 ? args[0] : "MainMenu");
        return 0;
    }

    /// <summary>
    /// Runs the game until the input ends; with realTime the frames keep pace with the wall clock. The game loads
    /// firstScene after the first scene, as it loads the main menu; naming another scene plays that one, as Unity's
    /// editor plays the scene that is open.
    /// </summary>
    public static void Run(TextReader input, bool realTime, string firstScene = "MainMenu")
    {
        if (Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH") == null)
        {
            EngineHost.ResourcesPath = FindResources();
        }
        NameServerData();
        EngineHost.RegisterScene("MainMenu", CreateMainMenuScene);
        EngineHost.RegisterScene("Game", GameScene.Create);
        EngineHost.RegisterScene("BaseBuilding", BaseScene.Create);
        CreateFirstScene();
        EngineHost.Step(0f);
        TransitionManager.Instance.transitionTo(firstScene);
        EngineHost.Step(FrameSeconds);

        BlockingCollection<string> lines = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        });
        reader.IsBackground = true;
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        long frames = 0;
        while (!lines.IsCompleted && !Application.isQuitting)
        {
            string line;
            while (lines.TryTake(out line))
            {
                if (line.Trim().Length > 0)
                {
                    // Like Unity, an exception in a command is logged and the game goes on.
                    try
                    {
                        ConsoleCommandManager.RunConsoleCommand(line);
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                }
            }
            EngineHost.Step(FrameSeconds);
            frames++;
            if (realTime)
            {
                long wait = (long)(frames * FrameSeconds * 1000f) - clock.ElapsedMilliseconds;
                if (wait > 0)
                {
                    Thread.Sleep((int)wait);
                }
            }
        }
        if (!Application.isQuitting)
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// The first scene: the game's persistent singletons.
    /// </summary>
    public static void CreateFirstScene()
    {
        GameObject core = new GameObject("GameCore");
        // The skills and campaign assets that the scene sets on GameData.
        GameData gameData = core.AddComponent<GameData>();
        gameData.skills = Resources.Load<PioneerSkills>("Config/Skills/PioneerSkills");
        gameData.campaign = Resources.Load<GalaxyCampaign>("Config/Galaxy/GalaxyCampaign");
        AudioManager audio = new GameObject("AudioManager").AddComponent<AudioManager>();
        audio.AudioMixerRef = new AudioMixer();
        new GameObject("TransitionManager").AddComponent<TransitionManager>();
        FadeManager fade = new GameObject("FadeManager").AddComponent<FadeManager>();
        fade.Fade = new GameObject("Fade");
        fade.Fade.transform.SetParent(fade.transform, false);
        fade.Fade.SetActive(false);
        new GameObject("AndroidBackButtonManager").AddComponent<AndroidBackButtonManager>();
        new GameObject("InternetConnectionManager").AddComponent<InternetConnectionManager>();
        // The Swrve SDK's component, kept for the session; push notifications reach the game through it.
        UnityEngine.Object.DontDestroyOnLoad(new GameObject("SwrveComponent").AddComponent<SwrveComponent>().gameObject);
        new GameObject("PushNotificationsManager").AddComponent<PushNotificationsManager>();
        // The input blocker with its full-screen overlay, off until a live event's search blocks the menu.
        BlockInputManager blockInput = new GameObject("BlockInputManager").AddComponent<BlockInputManager>();
        blockInput.blockInputObject = new GameObject("BlockInput");
        blockInput.blockInputObject.transform.SetParent(blockInput.transform, false);
        blockInput.blockInputObject.SetActive(false);
        new GameObject("SocialManager").AddComponent<SocialManager>();
        new GameObject("AdvertisementManager").AddComponent<AdvertisementManager>();
        // The SWIM manager connects in its Awake, with the settings asset the scene gives it: the server's stand-in on
        // this machine.
        GameObject swim = new GameObject("SWIMManager");
        swim.SetActive(false);
        SWIMManager swimManager = swim.AddComponent<SWIMManager>();
        swimManager.SDKSettings = Resources.Load<ConfigurableSDKSettings>("Config/SWIMSettings");
        // Purchases are granted on the server's verification results.
        swimManager.UseSwimIAPVerificationResults = true;
        swim.SetActive(true);
        // The shop verifies on the server; its own purchaser is the one the verification sets ready again.
        GameObject shop = new GameObject("ShopManager");
        shop.AddComponent<ShopVerificationOnSWIM>();
        shop.AddComponent<Purchaser>();
        // The offers manager with its item lists and offers list, as the scene sets them.
        UnityEngine.Object.Instantiate(Resources.Load("Config/Shop/ShopOffersManager")).name = "ShopOffersManager";
        new GameObject("LeaderboardController").AddComponent<LeaderboardController>();
        LiveEventsController liveEvents = new GameObject("LiveEventsController").AddComponent<LiveEventsController>();
        // Its one ghost profile, for every player level: the matched players' (bots') levels, classes and gear.
        System.Reflection.FieldInfo profiles = typeof(LiveEventsController).GetField("_ghostProfiles", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        Type profileType = profiles.FieldType.GetElementType();
        Array profileList = Array.CreateInstance(profileType, 1);
        profileList.SetValue(Activator.CreateInstance(profileType, true), 0);
        profileType.GetField("profilePath").SetValue(profileList.GetValue(0), "Config/LiveEvents/GhostProfileConfig");
        profiles.SetValue(liveEvents, profileList);
    }

    /// <summary>
    /// The main menu: its settings screen, with the images and buttons the scene sets on it; the space base's
    /// small model (a BaseController in MODE_MENU) with its badge, hint, crystal counter and the base's card; and the
    /// pioneer panel.
    /// </summary>
    public static void CreateMainMenuScene()
    {
        GameObject screen = new GameObject("SettingsScreen");
        screen.SetActive(false);
        SettingsScreenHandler settings = screen.AddComponent<SettingsScreenHandler>();
        settings.soundDisabledImage = CreateImage("SoundDisabled", screen);
        settings.musicDisabledImage = CreateImage("MusicDisabled", screen);
        settings.soundButtonBg = CreateImage("SoundButton", screen);
        settings.musicButtonBg = CreateImage("MusicButton", screen);
        settings.dimmerImage = CreateImage("Dimmer", screen);
        settings.disabledColor = Color.gray;
        settings.buttonBase = new GameObject("ButtonBase");
        settings.buttonBase.AddComponent<RectTransform>();
        settings.buttonBase.transform.SetParent(screen.transform, false);
        settings.syncStateText = new GameObject("SyncState").AddComponent<Text>();
        settings.syncStateText.transform.SetParent(screen.transform, false);
        screen.SetActive(true);

        CreateSpaceBaseInMenu();
        // The pioneer panel: a swipe on it pages the pioneers.
        GameObject pioneers = new GameObject("PassiveSkillsPanel");
        pioneers.transform.SetParent(GameObject.Find("MenuCanvas").transform, false);
        pioneers.AddComponent<ClassSlideToucherHandler>().PassiveSkillsPanelHandlerRef = pioneers.AddComponent<PassiveSkillsPanelHandler>();
        ShopMenu.Create();
        OffersMenu.Create();
        GalaxyMenu.Create();
        DailyRewardsMenu.Create();
        LiveEventsMenu.Create();
    }

    /// <summary>
    /// The main menu's space base: the base config object (it keeps itself across scenes and a later copy destroys
    /// itself), the panel the base is shown on, the badge and hint, the crystal counter with the crystals that fly
    /// to it on a claim, the base's card (BaseDetailsPopupHandler, closed until the base panel's button opens it)
    /// and the BaseController in MODE_MENU under "SpaceBaseInMenu", whose position it moves to show and hide the model.
    /// </summary>
    static void CreateSpaceBaseInMenu()
    {
        UnityEngine.Object.Instantiate(Resources.Load("Config/BaseBuildingConfig"));

        GameObject menu = new GameObject("MenuCanvas");
        menu.AddComponent<RectTransform>();
        menu.AddComponent<Canvas>();
        MenuPanelsManager panels = menu.AddComponent<MenuPanelsManager>();
        MenuPanel basePanel = UI<MenuPanel>("SpaceBasePanel", menu);
        panels.currentActivePanel = basePanel;

        // The badge: a count text on its bubble, which the controller shows and hides.
        Text badge = UI<Text>("Count", UI<Image>("SpaceBaseNotification", basePanel.gameObject).gameObject);
        GameObject hintBubble = UI<Image>("SpaceBaseHint", basePanel.gameObject).gameObject;
        hintBubble.SetActive(false);
        BaseBuildingMenuNotificationHintHandler hint = basePanel.gameObject.AddComponent<BaseBuildingMenuNotificationHintHandler>();
        hint.NotificationHint = hintBubble;
        hint.NotificationHintText = UI<Text>("Text", hintBubble);

        GameObject crystalsCounter = Child("CrystalsCounter", menu);
        crystalsCounter.SetActive(false);
        BaseBuildingMenuCrystalsAmountHandler crystals = crystalsCounter.AddComponent<BaseBuildingMenuCrystalsAmountHandler>();
        crystals.CrystalsAmount = UI<Text>("Amount", crystalsCounter);
        Image crystalsIcon = UI<Image>("Icon", crystalsCounter);
        crystals.IconObject = crystalsIcon.gameObject;
        crystalsCounter.SetActive(true);
        GameObject flyingCrystal = EngineHost.CreatePrefab("FlyingCrystal");
        flyingCrystal.AddComponent<RectTransform>();
        flyingCrystal.AddComponent<ResourceFlyToTargetInMenuHandler>().ResourceAmountText = UI<Text>("Amount", flyingCrystal);

        GameObject card = Child("BaseDetailsPopup", menu);
        card.SetActive(false);
        BaseDetailsPopupHandler details = card.AddComponent<BaseDetailsPopupHandler>();
        details.PopupRoot = Child("Root", card);
        GameObject root = details.PopupRoot;
        details.BaseModePreviewRawImage = UI<RawImage>("Preview", root);
        details.BaseBuildingRawImage = UI<RawImage>("BaseBuilding", root);
        details.EnterBaseButton = UI<Button>("EnterButton", root);
        details.EnterBaseButton.onClick.AddListener(details.EnterBaseClicked);
        details.RandomBuildingWrapper = Child("RandomBuilding", root);
        details.RandomBuildingRawImage = UI<RawImage>("Image", details.RandomBuildingWrapper);
        details.RandomBuildingNameText = UI<Text>("Name", details.RandomBuildingWrapper);
        details.RandomBuildingDescriptionText = UI<Text>("Description", details.RandomBuildingWrapper);
        details.BuildingWrapper = Child("Building", root);
        details.BuildingRawImage = UI<RawImage>("Image", details.BuildingWrapper);
        details.BuildingNameText = UI<Text>("Name", details.BuildingWrapper);
        details.BuildingLevelText = UI<Text>("Level", details.BuildingWrapper);
        details.BuildingDescriptionText = UI<Text>("Description", details.BuildingWrapper);
        details.BuildingTimerText = UI<Text>("Timer", details.BuildingWrapper);
        // The decorative buildings: each building's first level.
        details.RandomBuildingsPrefabPath = "Base/Buildings/";
        details.RandomBuildings = new System.Collections.Generic.List<BaseDetails3dRandomBuilding>();
        foreach (BaseBuildingType type in new[] { BaseBuildingType.BUILDING_STANDARD_A, BaseBuildingType.BUILDING_STANDARD_B, BaseBuildingType.BUILDING_STANDARD_C, BaseBuildingType.BUILDING_STANDARD_E, BaseBuildingType.BUILDING_STANDARD_F, BaseBuildingType.BUILDING_STANDARD_G })
        {
            BaseDetails3dRandomBuilding building = new BaseDetails3dRandomBuilding();
            building.PrefabPath = "Building" + type.ToString().Substring(type.ToString().Length - 1) + "_1";
            building.BuildingType = type;
            building.Scale = Vector3.one;
            details.RandomBuildings.Add(building);
        }
        // The card's 3d scene: a camera that renders the shown building into the card's image.
        details.RandomBuilding3dSceneWrapper = new GameObject("BaseDetails3dScene");
        details.RandomBuilding3dSceneWrapper.SetActive(false);
        Child("Camera", details.RandomBuilding3dSceneWrapper).AddComponent<Camera>();
        details.RandomBuilding3dSceneRoot = Child("Root", details.RandomBuilding3dSceneWrapper);
        details.BuildingInProgressWrapper = Child("BuildingInProgress", root);
        details.BuildingInProgressName = UI<Text>("Name", details.BuildingInProgressWrapper);
        details.BuildingInProgressLevel = UI<Text>("Level", details.BuildingInProgressWrapper);
        details.BuildingInProgressTimeLeft = UI<Text>("TimeLeft", details.BuildingInProgressWrapper);
        details.ResourcesWrapper = Child("Resources", root);
        details.ResourceAmountToClaim = UI<Text>("Amount", details.ResourcesWrapper);
        details.ResourceWrapperTitleTextRef = UI<Text>("Title", details.ResourcesWrapper);
        details.ResourcesAndChestImageRef = UI<Image>("Icon", details.ResourcesWrapper);
        details.ResourcesIcon = new Sprite();
        details.ChestIcons = new[] { new Sprite(), new Sprite(), new Sprite() };
        details.ClaimButton = UI<DelayedButton>("ClaimButton", details.ResourcesWrapper);
        details.ClaimButton.onClick.AddListener(details.ClaimResourcesClicked);
        details.ResourceWrapperClaimButtonTextRef = UI<Text>("Text", details.ClaimButton.gameObject);
        details.ClaimButtonBackgroundImage = details.ClaimButton.gameObject.AddComponent<Image>();
        details.ClaimButtonTopImage = UI<Image>("Top", details.ClaimButton.gameObject);
        details.ClaimButtonActiveBackgroundColor = Color.white;
        details.ClaimButtonActiveTopColor = Color.white;
        details.ClaimButtonDisabledBackgroundColor = Color.gray;
        details.ClaimButtonDisabledTopColor = Color.gray;
        details.PlayButtonWrapper = Child("Play", root);
        details.PlayButton = UI<Button>("PlayButton", details.PlayButtonWrapper);
        details.PlayButton.onClick.AddListener(details.EnterBaseClicked);
        details.PlayButtonSprite = UI<Image>("Sprite", details.PlayButton.gameObject).gameObject;
        details.LockIcon = UI<Image>("Lock", root).gameObject;
        details.HintWrapper = Child("Hint", root);
        details.HintText = UI<Text>("Text", details.HintWrapper);
        details.checkInternetConnection = card.AddComponent<CheckInternetConnection>();
        details.checkInternetConnection.popup = Child("NoInternetPopup", menu);
        details.checkInternetConnection.popup.SetActive(false);
        Button retry = UI<Button>("Retry", details.checkInternetConnection.popup);
        retry.onClick.AddListener(details.checkInternetConnection.retry);
        // The base panel's button opens the card.
        Button openCard = UI<Button>("SpaceBaseButton", basePanel.gameObject);
        openCard.onClick.AddListener(() => card.SetActive(true));

        GameObject spaceBase = new GameObject("SpaceBaseInMenu");
        GameObject baseObject = Child("BaseController", spaceBase);
        baseObject.SetActive(false);
        BaseController controller = baseObject.AddComponent<BaseController>();
        controller.ControllerMode = BaseControllerMode.MODE_MENU;
        controller.MenuNotificationCount = badge;
        controller.MenuSpaceBaseNotificationHint = hintBubble;
        controller.SmallNotificationHintHandler = hint;
        controller.PanelsManager = panels;
        controller.SpaceBasePanel = basePanel;
        controller.SpaceBaseSunWrapper = Child("SpaceBaseSun", spaceBase);
        controller.CrystalsCounter = crystals;
        controller.CrystalsPanelCrystalsImage = crystalsIcon;
        controller.CrystalsTransportObjectStartPositionReference = details.ResourcesAndChestImageRef.transform;
        controller.FlyingCrystalsPrefab = flyingCrystal;
        controller.BaseDetailsPopupHandlerRef = details;
        details.BaseControllerRef = controller;
        baseObject.SetActive(true);
    }

    static Image CreateImage(string name, GameObject parent)
    {
        GameObject image = new GameObject(name);
        image.transform.SetParent(parent.transform, false);
        return image.AddComponent<Image>();
    }

    [System.Runtime.InteropServices.DllImport("libc")]
    static extern int setenv(string name, string value, int overwrite);

    /// <summary>
    /// Names the social server stand-in's seed data (stubs/SocialSDKWrapper/server-data.txt) in the process environment
    /// that the native library reads, unless SWIM_SOCIAL_STANDIN_DATA already names a file.
    /// </summary>
    static void NameServerData()
    {
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string file = Path.Combine(dir.FullName, "stubs", "SocialSDKWrapper", "server-data.txt");
            if (File.Exists(file))
            {
                setenv("SWIM_SOCIAL_STANDIN_DATA", file, 0);
                return;
            }
        }
    }

    static string FindResources()
    {
        foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "001_Swim", "Resources");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
        }
        return EngineHost.ResourcesPath;
    }
}
