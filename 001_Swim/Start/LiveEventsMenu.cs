// The main menu's live events as the start plays them. In Unity the main menu scene holds the events panel and its
// prefabs (a group's tile with the event tiles of each type, the tab button, the finished tournament's tile, the
// info panel, the leaderboards) and sets their fields; this class creates them and sets the fields the code reads.
// The prefabs' buttons call their handlers as the scene sets them (persistent listeners, kept by the copies).
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static SceneParts;

public static class LiveEventsMenu
{
    /// <summary>The chests the events' rewards name (Config/TokenCurrencyChests), as the chest switcher shows them.</summary>
    static readonly string[] ChestIds = { "CrateCraft1", "CrateCraft2", "CrateCraft3" };

    /// <summary>
    /// The live events panel ("LiveEventsPanel", closed until "LiveEventsButton" opens it) with its tile container
    /// in a scroll view, the group tile prefab, the entry fee popup, the loading and waiting-for-results panels, the
    /// rank points with the rank-up popup, the chest switcher and the 3d backgrounds of the event tiles.
    /// </summary>
    public static void Create()
    {
        GameObject canvas = new GameObject("LiveEventsCanvas");
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();

        GameObject panelObject = Child("LiveEventsPanel", canvas);
        panelObject.SetActive(false);
        panelObject.AddComponent<RectTransform>();
        LiveEventsPanelHandler panel = panelObject.AddComponent<LiveEventsPanelHandler>();
        panel.MainCanvas = canvas.GetComponent<Canvas>();
        panel.ChestsSwitcherHandler = CreateChestSwitcher(panelObject);
        ScrollRect scroll = UI<ScrollRect>("TilesScroll", panelObject);
        panel.tileContainer = Child("Tiles", scroll.gameObject);
        panel.tileContainer.AddComponent<RectTransform>();
        panel.liveEventsTilePrefab = CreateGroupTile();
        panel.EntranceFeePopup = UI<LiveEventsEntrancePopupHandler>("EntranceFeePopup", panelObject);
        Fill(panel.EntranceFeePopup);
        UI<Button>("StartButton", panel.EntranceFeePopup.gameObject).onClick.AddListener(panel.EntranceFeePopup.startClicked);
        panel.EntranceFeePopup.gameObject.SetActive(false);
        panel.LiveEventHordeEnvironments = new LiveEventHordeEnvironmentPrefabConfig[0];
        panel.LiveEventBossFightEnvironments = new LiveEventHordeEnvironmentPrefabConfig[0];
        panel.LiveEventCustomEnvironments = new LiveEventHordeEnvironmentPrefabConfig[0];
        // The enemies a tile shows per event level.
        panel.LiveEventHordeEnemiesForLevelPrefabPath = new[] { "LiveEvents/HordeEnemies01", "LiveEvents/HordeEnemies02" };
        panel.LiveEventBossFightEnemiesForLevelPrefabPath = new[] { "LiveEvents/BossFightEnemies01", "LiveEvents/BossFightEnemies02" };
        panel.LiveEventCustomEnemiesForLevelPrefabPath = new[] { "LiveEvents/CustomEnemies01", "LiveEvents/CustomEnemies02" };
        panel.HordeBackgroundsHandler = CreateBackgrounds("HordeBackgrounds", canvas);
        panel.BossFightsBackgroundsHandler = CreateBackgrounds("BossFightBackgrounds", canvas);
        panel.CustomEventBackgroundsHandler = CreateBackgrounds("CustomEventBackgrounds", canvas);
        // A claim that raises the rank opens the rank-up popup of the panel's rank points.
        panel.rankPointsHandler = UI<RankPointsHandler>("RankPoints", panelObject);
        panel.rankPointsHandler.RankUpPopup = CreateRankUpPopup(panelObject);
        Fill(panel.rankPointsHandler);
        Fill(panel);
        panel.WaitingForRewardsPanel.SetActive(false);

        UI<Button>("LiveEventsButton", canvas).onClick.AddListener(() => panelObject.SetActive(true));
    }

    static LiveEventChestSwitchHandler CreateChestSwitcher(GameObject parent)
    {
        LiveEventChestSwitchHandler chests = Child("ChestsSwitcher", parent).AddComponent<LiveEventChestSwitchHandler>();
        chests.Ids = ChestIds;
        // The closed chests, then the opened ones, whose opening animation is shown at its time point.
        chests.Chests = new GameObject[ChestIds.Length * 2];
        chests.ChestsOpened = new GameObject[ChestIds.Length];
        chests.ChestsOpenedTimePoints = new float[ChestIds.Length];
        for (int i = 0; i < chests.Chests.Length; i++)
        {
            chests.Chests[i] = Child("Chest" + i, chests.gameObject);
        }
        for (int i = 0; i < ChestIds.Length; i++)
        {
            chests.ChestsOpened[i] = chests.Chests[ChestIds.Length + i];
            chests.ChestsOpened[i].AddComponent<Animation>().clip = new AnimationClip();
        }
        return chests;
    }

    // One background per event level: its preview camera (off until a tile shows it) and the scene root the tile
    // loads the event's environment into.
    static LiveEventsAllBackgroundsHandler CreateBackgrounds(string name, GameObject parent)
    {
        LiveEventsAllBackgroundsHandler all = Child(name, parent).AddComponent<LiveEventsAllBackgroundsHandler>();
        all.Backgrounds = new LiveEventsBackgroundHandler[2];
        for (int i = 0; i < all.Backgrounds.Length; i++)
        {
            LiveEventsBackgroundHandler background = Child("Background" + i, all.gameObject).AddComponent<LiveEventsBackgroundHandler>();
            background.NoLeaderboardsCameraObject = Child("Camera", background.gameObject);
            background.NoLeaderboardsCameraObject.AddComponent<Camera>().targetTexture = new RenderTexture(256, 256, 0, default(RenderTextureFormat));
            background.EnvironmentSceneRoot = Child("SceneRoot", background.gameObject);
            all.Backgrounds[i] = background;
        }
        return all;
    }

    /// <summary>A group's tile: the event tiles of each type, the finished tournament's tile and the tab buttons.</summary>
    static MultiLiveEventsTileHandler CreateGroupTile()
    {
        GameObject prefab = EngineHost.CreatePrefab("MultiLiveEventsTile");
        prefab.AddComponent<RectTransform>();
        MultiLiveEventsTileHandler group = prefab.AddComponent<MultiLiveEventsTileHandler>();
        group.tileContainer = Child("Tiles", prefab);
        group.buttonsContainer = Child("Tabs", prefab);
        group.hordeTilePrefab = CreateEventTile<LiveEventsHordeTileHandler>("HordeTile");
        group.bossFightTilePrefab = CreateEventTile<LiveEventsBossFightTileHandler>("BossFightTile");
        // The boss fight's info panel lists its rewards with their rank points.
        group.bossFightTilePrefab.InfoPanel = CreateInfoPanel<LiveEventsBossFightInfoPanelHandler>();
        group.coopTilePrefab = CreateSlots(CreateEventTile<LiveEventsCoopTileHandler>("CoopTile"), MatchSlots);
        group.versusTilePrefab = CreateSlots(CreateEventTile<LiveEventsVersusTileHandler>("VersusTile"), MatchSlots);
        group.tournamentResultTilePrefab = CreateResultTile();

        GameObject buttonPrefab = EngineHost.CreatePrefab("LiveEventTab");
        buttonPrefab.AddComponent<RectTransform>();
        LiveEventButtonHandler button = buttonPrefab.AddComponent<LiveEventButtonHandler>();
        button.buttonText = UI<Text>("Text", buttonPrefab);
        button.selectedState = Child("Selected", buttonPrefab);
        EngineHost.AddPersistentListener(buttonPrefab.AddComponent<Button>().onClick, button.ButtonPressed);
        group.buttonPrefab = button;
        return group;
    }

    /// <summary>
    /// An event tile: the play button (a delayed button with its three texts: free, with a fee, disabled or
    /// counting down), the fee, the requirement panel, the rewards, the league, the info button with the info panel,
    /// and the leaderboards a finished event shows.
    /// </summary>
    static T CreateEventTile<T>(string name) where T : LiveEventsTileHandler
    {
        GameObject prefab = EngineHost.CreatePrefab(name);
        prefab.AddComponent<RectTransform>();
        T tile = prefab.AddComponent<T>();
        tile.PlayButton = UI<DelayedButton>("PlayButton", prefab).gameObject;
        tile.PlayButtonTexts = new[] { UI<Text>("PlayText", tile.PlayButton), UI<Text>("PlayFeeText", tile.PlayButton), UI<Text>("DisabledText", tile.PlayButton) };
        tile.DisablealbeButtonHandler = tile.PlayButton.AddComponent<DisableableButton>();
        EngineHost.AddPersistentListener(tile.PlayButton.GetComponent<Button>().onClick, tile.ClickPlay);
        tile.InfoButton = UI<Button>("InfoButton", prefab).gameObject;
        EngineHost.AddPersistentListener(tile.InfoButton.GetComponent<Button>().onClick, tile.ClickInfo);
        tile.InfoPanel = CreateInfoPanel<LiveEventsInfoPanelHandler>();
        tile.LeaderboardsPrefab = CreateLeaderboard(EngineHost.CreatePrefab("Leaderboards")).gameObject;
        tile.RewardProgressBarHandler = CreateRewardBar(prefab);
        tile.RewardRankPoints = new[] { UI<Text>("RankPoints1", prefab), UI<Text>("RankPoints2", prefab), UI<Text>("RankPoints3", prefab) };
        tile.leagueColor = new[] { Color.gray, new Color(0f, 1f, 0f), new Color(0f, 0f, 1f), new Color(1f, 0f, 1f), new Color(1f, 0.92f, 0.016f) };
        tile.LeaderboardLocalScrollRectExtendedRef = UI<ScrollRectExtended>("LocalScroll", prefab);
        tile.LeaderboardGlobalScrollRectExtendedRef = UI<ScrollRectExtended>("GlobalScroll", prefab);
        Fill(tile);
        tile.LoadingIndicator.SetActive(false);
        return tile;
    }

    /// <summary>The players of a versus or coop match: the player and the matched players (bots) the search finds.</summary>
    const int MatchSlots = 4;

    // A versus or coop tile's slots in its names panel (the player's first), each with its name and class texts; a
    // matched player's slot has its loading object, shown while the search looks for him.
    static T CreateSlots<T>(T tile, int count) where T : LiveEventsTileHandler
    {
        GameObject panel = (GameObject)typeof(T).GetField("namesPanel").GetValue(tile);
        GameObject[] slots = new GameObject[count], loadings = new GameObject[count - 1];
        Text[] names = new Text[count], classes = new Text[count];
        for (int i = 0; i < count; i++)
        {
            slots[i] = Child("Slot" + i, panel);
            names[i] = UI<Text>("Name", slots[i]);
            classes[i] = UI<Text>("Class", slots[i]);
            if (i > 0) loadings[i - 1] = Child("Loading", slots[i]);
        }
        typeof(T).GetField("namesObjects").SetValue(tile, slots);
        typeof(T).GetField("namesTexts").SetValue(tile, names);
        typeof(T).GetField("classTexts").SetValue(tile, classes);
        typeof(T).GetField("loadingsObjects").SetValue(tile, loadings);
        return tile;
    }

    static T CreateInfoPanel<T>() where T : LiveEventsInfoPanelHandler
    {
        GameObject prefab = EngineHost.CreatePrefab("LiveEventsInfoPanel");
        prefab.AddComponent<RectTransform>();
        T info = prefab.AddComponent<T>();
        GameObject token = EngineHost.CreatePrefab("LiveEventToken");
        info.TokenPrefab = token.AddComponent<LiveEventTokenHandler>();
        Fill(info.TokenPrefab);
        // An info panel with a rewards bar (the boss fight's) lists the rewards on it.
        FieldInfo bar = typeof(T).GetField("RewardProgressBarHandler");
        if (bar != null) bar.SetValue(info, CreateRewardBar(prefab));
        Fill(info);
        EngineHost.AddPersistentListener(UI<Button>("CloseButton", prefab).onClick, info.ClosePanel);
        return info;
    }

    // A tile's or an info panel's rewards bar with its three reward containers.
    static RewardProgressBar CreateRewardBar(GameObject parent)
    {
        RewardProgressBar bar = UI<RewardProgressBar>("RewardProgressBarHandler", parent);
        RewardContainers(bar);
        Fill(bar);
        return bar;
    }

    /// <summary>A finished tournament's tile: place, best time, reward, league change and the claim button.</summary>
    static TournamentResultTileHandler CreateResultTile()
    {
        GameObject prefab = EngineHost.CreatePrefab("TournamentResultTile");
        prefab.AddComponent<RectTransform>();
        TournamentResultTileHandler tile = prefab.AddComponent<TournamentResultTileHandler>();
        tile.claimButton = UI<Button>("ClaimButton", prefab).gameObject;
        EngineHost.AddPersistentListener(tile.claimButton.GetComponent<Button>().onClick, tile.claimReward);
        tile.leaguesInfo = new TournamentResultTileHandler.LeagueInfo[5];
        for (int i = 0; i < tile.leaguesInfo.Length; i++)
        {
            // The emblems of 1st, 2nd-3rd and a lower place.
            tile.leaguesInfo[i].leagueEmblems = new[] { new Sprite(), new Sprite(), new Sprite() };
            tile.leaguesInfo[i].leaugeColor = Color.white;
        }
        Fill(tile);
        return tile;
    }

    /// <summary>
    /// The leaderboards (under parent): league ("local") and global lists with their headers, rows and the
    /// player's own global row.
    /// </summary>
    public static LeaderboardHandler CreateLeaderboard(GameObject parent)
    {
        // Set up before it wakes: its Awake makes the league list.
        bool active = parent.activeSelf;
        parent.SetActive(false);
        parent.AddComponent<RectTransform>();
        LeaderboardHandler board = parent.AddComponent<LeaderboardHandler>();
        GameObject row = EngineHost.CreatePrefab("LeaderboardPlayer");
        row.AddComponent<RectTransform>();
        Fill(row.AddComponent<LeaderboardPlayerHandler>());
        board.PlayerPrefab = row;
        GameObject local = EngineHost.CreatePrefab("LocalLeaderboard");
        local.AddComponent<RectTransform>();
        LocalLeaderboardHandler localBoard = local.AddComponent<LocalLeaderboardHandler>();
        localBoard.playerPrefab = row;
        localBoard.trophyGroupPrefab = EngineHost.CreatePrefab("TrophyGroup");
        TrophyGroup group = localBoard.trophyGroupPrefab.AddComponent<TrophyGroup>();
        group.secondRewardValue = UI<Text>("Second", Child("SecondReward", localBoard.trophyGroupPrefab));
        Fill(group);
        // Each value shows its currency's icon beside it.
        UI<Image>("Icon", group.firstRewardValue.gameObject);
        UI<Image>("Icon", group.secondRewardValue.gameObject);
        // One reward icon for any amount.
        localBoard.coin = new System.Collections.Generic.List<LocalLeaderboardHandler.rewardCurrencyIcon> { new LocalLeaderboardHandler.rewardCurrencyIcon { startValue = -1 } };
        localBoard.hc = new System.Collections.Generic.List<LocalLeaderboardHandler.rewardCurrencyIcon> { new LocalLeaderboardHandler.rewardCurrencyIcon { startValue = -1 } };
        Fill(localBoard);
        local.AddComponent<ScrollRectExtended>();
        board.LocalLeaderboardPrefab = local;
        board.GlobalScrollRectExtended = UI<ScrollRectExtended>("GlobalScroll", parent);
        board.LocalScrollRectExtended = UI<ScrollRectExtended>("LocalScroll", parent);
        Fill(board);
        // The headers' buttons switch to the league or the global list.
        EngineHost.AddPersistentListener(board.LocalHeader.gameObject.AddComponent<Button>().onClick, board.ChangeHeaderToLocal, true);
        EngineHost.AddPersistentListener(board.GlobalHeader.gameObject.AddComponent<Button>().onClick, board.ChangeHeaderToLocal, false);
        parent.SetActive(active);
        return board;
    }

    /// <summary>
    /// Gives each public field of the component that the scene sets and that is still empty a blank object of
    /// its type under the component's object (texts, images, objects, and the game's own components with their
    /// fields filled the same way); prefabs and lists are set by the callers.
    /// </summary>
    public static void Fill(Component component)
    {
        Fill(component, 2);
    }

    static void Fill(Component component, int depth)
    {
        foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type type = field.FieldType;
            object value = field.GetValue(component);
            // Prefabs, and the panel, tile and info panel that the code hands a tile at run time, are not the scene's.
            if ((value is UnityEngine.Object && (UnityEngine.Object)value) || (!(value is UnityEngine.Object) && value != null) || field.Name.EndsWith("Prefab")
                || typeof(LiveEventsPanelHandler).IsAssignableFrom(type) || typeof(LiveEventsTileHandler).IsAssignableFrom(type) || typeof(LiveEventsInfoPanelHandler).IsAssignableFrom(type))
            {
                continue;
            }
            if (type == typeof(GameObject))
            {
                field.SetValue(component, Child(field.Name, component.gameObject));
            }
            else if (type == typeof(Transform))
            {
                field.SetValue(component, Child(field.Name, component.gameObject).transform);
            }
            else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && depth > 0 && (type.Namespace == "UnityEngine.UI" || type.Assembly == typeof(LiveEventsPanelHandler).Assembly || type == typeof(RectTransform) || type == typeof(Canvas)))
            {
                GameObject child = Child(field.Name, component.gameObject);
                child.AddComponent<RectTransform>();
                Component made = type == typeof(RectTransform) ? child.GetComponent<RectTransform>() : (Component)typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(type).Invoke(child, null);
                field.SetValue(component, made);
                if (type.Assembly == typeof(LiveEventsPanelHandler).Assembly)
                {
                    Fill(made, depth - 1);
                }
            }
            else if (type == typeof(Sprite))
            {
                field.SetValue(component, new Sprite());
            }
        }
    }
}
