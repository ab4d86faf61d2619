using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The live events outside the modes, as the main menu holds them (LiveEventsMenu, from Program.CreateMainMenuScene)
// and the "Game" scene shows their results (GameScene.CreateLiveEventResults, tapped), over the social server's seed data
// (tournaments 1 horde, 2 versus, 4 coop, 5 boss fight running, 3 later) and remote config's LiveEvents.
public partial class LiveEventsTests : GameDataTest
{
    // The start: the first scene (SWIMManager checks in, LiveEventsController lists the tournaments), the main menu.
    static void OpenMenu()
    {
        EngineHost.RegisterScene("MainMenu", Program.CreateMainMenuScene);
        EngineHost.RegisterScene("Game", GameScene.Create);
        Program.CreateFirstScene();
        EngineHost.Step(0f);
        TransitionManager.Instance.transitionTo("MainMenu");
        TestScene.Run(0.5f);
    }

    static LiveEventsPanelHandler OpenPanel()
    {
        GameObject.Find("LiveEventsButton").GetComponent<Button>().onClick.Invoke();
        TestScene.Run(1.5f);
        return Object.FindObjectOfType<LiveEventsPanelHandler>();
    }

    static void Tap(GameObject button)
    {
        button.GetComponent<Button>().onClick.Invoke();
    }

    static LiveEvent Event(string type)
    {
        return LiveEventsController.Instance.getEvents(true).Single(e => e.eventType == type);
    }

    // The panel's tile of the event type (a group's tab may be hidden).
    static T Tile<T>(string type) where T : Component
    {
        var groups = Get<List<MultiLiveEventsTileHandler>>(Object.FindObjectOfType<LiveEventsPanelHandler>(), "_tiles");
        return groups.SelectMany(g => Get<GameObject[]>(g, "_tiles")).Select(t => t.GetComponent<T>())
            .Single(t => t != null && (!(t is LiveEventsTileHandler) || Get<LiveEvent>(t, "_liveEvent").eventType == type));
    }

    static T Get<T>(object target, string field)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new System.MissingFieldException(field);
    }

    static PlayerData Saved()
    {
        return Get<PlayerData>(GameData.Instance, "_data");
    }

    // The panel lists the running events, one group tile each with its tab; the horde's first entry is free, so
    // its play button starts the horde session in the "Game" scene at once; the next entry costs the fee. The
    // device writes decimals with a comma, and the remote config's difficulty of 1.0 is still 1.
    [Fact]
    public void ThePanelListsTheEventsAndTheFirstHordeEntryIsFreeTheNextCostsItsFee()
    {
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        OpenMenu();
        LiveEventsPanelHandler panel = OpenPanel();
        Assert.Equal(new[] { "HORDE", "VERSUS", "COOP", "BOSSFIGHT" }, LiveEventsController.Instance.getEvents(true).Select(e => e.eventType));
        Assert.Equal(4, panel.tileContainer.transform.childCount);
        LiveEventsHordeTileHandler horde = Tile<LiveEventsHordeTileHandler>("HORDE");
        Assert.Equal(0, Event("HORDE").entranceFeeCost);
        Assert.Equal(1f, Event("HORDE").difficultyDamageMultiplier);
        Assert.Equal(1f, Event("HORDE").difficultyHealthMultiplier);
        Assert.True(horde.PlayButton.GetComponent<Button>().interactable);

        Tap(horde.PlayButton);
        TestScene.Run(1f);
        Assert.True(GameData.Instance.isHordeSession());
        Assert.Equal("Game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.NotNull(LevelController.Instance.liveEventResultsScreen);
        Assert.Equal(1, GameData.Instance.getLiveEventPlayedCount());
        Assert.Equal(20, Event("HORDE").entranceFeeCost);
        Assert.Equal(GameCurrency.GEMS, Event("HORDE").entranceFeeCurrency);
    }

    // Wins the boss fight from its tile (eventWepReq 0 lifts its weapon requirement, debugendgame true beats the boss) and
    // taps the victory panel at once: the score goes to the event's boards, the results screen shows.
    static LiveEventResultsScreen FinishBossFight()
    {
        OpenMenu();
        ConsoleCommandManager.RunConsoleCommand("eventWepReq 0");
        OpenPanel();
        Tap(Tile<LiveEventsBossFightTileHandler>("BOSSFIGHT").PlayButton);
        RunUntilGame();
        ConsoleCommandManager.RunConsoleCommand("debugendgame true");
        LiveEventResultsScreen results = LevelController.Instance.liveEventResultsScreen;
        TapAtOnce(results.victoryPanel);
        TestScene.Run(1f);
        return results;
    }

    // Taps the victory panel as soon as it shows, while the score's answers are still on their way.
    static void TapAtOnce(GameObject victoryPanel)
    {
        for (int i = 0; i < 100 && !victoryPanel.activeSelf; i++) EngineHost.Step(0.05f);
        Tap(victoryPanel);
    }

    // The names that the league popup's board (the score sender's) lists.
    static string[] PopupRows(LeaderboardHandler board)
    {
        return board.local.contentPanel.GetComponentsInChildren<LeaderboardPlayerHandler>().Select(row => row.Name.text).ToArray();
    }

    // Back to the menu from results that show Continue (a win, a coop or versus end) by their buttons: Continue, the
    // rank-up popup's Continue when a rank-up is due, the league popup's BackToMenu, the reward chest's Continue when a
    // chest opened.
    static void LeaveResults(LiveEventResultsScreen results)
    {
        // Continue is greyed until the score is sent.
        TestScene.Run(1f);
        Assert.True(results.continueButton.GetComponent<DelayedButton>().interactable);
        Tap(results.continueButton);
        if (results.rankPointsHandler.RankUpPopup.activeSelf) Tap(results.rankPointsHandler.RankUpPopup.GetComponentInChildren<Button>().gameObject);
        Tap(results.leaderboardsPopup.GetComponentsInChildren<Button>().Single(b => b.name == "BackToMenu").gameObject);
        if (results.chestOpeningPanel.gameObject.activeSelf) Tap(results.chestOpeningPanel.GetComponentInChildren<Button>().gameObject);
        TestScene.Run(2f);
        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    // Back to the menu from the horde's league popup, past the reward chest.
    static void LeaveHordePopup(HordeResultsScreen results)
    {
        Tap(results.leaderboardsPopup.GetComponentsInChildren<Button>().Single(b => b.name == "BackToMenu").gameObject);
        if (results.chestOpeningPanel.gameObject.activeSelf) Tap(results.chestOpeningPanel.GetComponentInChildren<Button>().gameObject);
        TestScene.Run(2f);
    }

    // A played event's tile shows its boards: the league board with the player's row under its reward tier, and the
    // global board that the global header's tap lists.
    static LeaderboardHandler PlayedBoards(string type)
    {
        OpenPanel();
        LeaderboardHandler board = Tile<LiveEventsTileHandler>(type).GetComponentInChildren<LeaderboardHandler>();
        Assert.Contains(board.LocalLeaderboardParent.GetComponentsInChildren<TrophyGroup>(), g => g.GetComponentInChildren<LeaderboardPlayerHandler>() != null);
        Tap(board.GlobalHeader.gameObject);
        TestScene.Run(1f);
        Assert.NotEmpty(board.GlobalPlayerPanel.GetComponentsInChildren<LeaderboardPlayerHandler>());
        return board;
    }

    // A won boss fight shows its results with the best time (the fight's); the score is submitted: the player
    // joins the tournament in the league of his index, his place on the league board is kept for the season's results,
    // and the league popup's board lists him (its victory panel was tapped at once).
    [Fact]
    public void AFinishedRunShowsItsResultsKeepsTheBestTimeAndSubmitsTheScoreToTheLeague()
    {
        LiveEventResultsScreen results = FinishBossFight();
        Assert.True(results.resultsPanel.activeSelf);
        Assert.Contains(GameData.Instance.getPlayerName(), PopupRows(results.GetComponent<LiveEventSendLeaderboardScore>().leaderboardHandler));
        float best = GameData.Instance.getLiveEventBestTime(5);
        Assert.True(best > 0);
        PlayerData.LastTournamentResult kept = GameData.Instance.getLastLiveEventTournamentsResults().Single();
        Assert.Equal(new[] { 5, (int)(best * 100f) }, new[] { kept.tournamentId, kept.playerScore });
        Assert.True(kept.playerPosition >= 0);
        int board = -1;
        PlayerRecord mine = null;
        LeaderboardController.Instance.GetLeaderboardId(5, (ok, id) => board = id);
        TestScene.Run(0.2f);
        LeaderboardController.Instance.getPlayerScore(board, (ok, record) => mine = record);
        TestScene.Run(0.2f);
        // The board keeps the player's best time (the lowest): this run's, or a better one sent before.
        Assert.InRange(mine.Score, 0, kept.playerScore);
        LeaveResults(results);
    }

    // A won event's tile shows its league board (the player under his reward tier) and its global board; the
    // global header's tap lists the global board, a reload of it replaces its rows.
    [Fact]
    public void TheGlobalLeaderboardListsTheBoardAndAReloadDoesNotRepeatIt()
    {
        LeaveResults(FinishBossFight());
        LeaderboardHandler board = PlayedBoards("BOSSFIGHT");
        int rows = board.GlobalPlayerPanel.transform.childCount;
        Assert.Contains(board.GlobalPlayerPanel.GetComponentsInChildren<LeaderboardPlayerHandler>(), p => p.Name.text == "Vega");
        board.ResfreshLeaderboard();
        TestScene.Run(1f);
        Assert.Equal(rows, board.GlobalPlayerPanel.transform.childCount);
    }

    static void EndedTournament(int place)
    {
        var message = new SWIMManager.TournamentEndMessage { tid = 1, bp = place, sv = 4200, n = "Horde", tcfg = new SWIMManager.TournamentCustomConfig { eventLevel = 1, eventType = "HORDE" } };
        GameData.Instance.AddTournamentEndMessage(message);
    }

    // A finished horde tournament shows its result tile instead of the event; 2nd place in league 1 claims
    // 20 gems and 30 rank points and promotes to league 2. After a won boss fight (70 rank points) the claim raises the
    // rank: the rank-up panel opens in the menu, the tiles' Play waits until its Continue closes it and then starts the
    // horde, whose won run has no rank-up due.
    [Fact]
    public void ClaimingASecondPlacePaysTheLeaguesRewardAndPromotes()
    {
        LeaveResults(FinishBossFight());
        EndedTournament(1);
        LiveEventsPanelHandler panel = OpenPanel();
        TournamentResultTileHandler tile = Tile<TournamentResultTileHandler>("HORDE");
        Assert.Equal("2", tile.playerTournamentPositionText.text);
        Assert.Equal("+20", tile.currencyRewardAmountText.text);
        int gems = GameData.Instance.getGems();

        Tap(tile.claimButton);
        TestScene.Run(1.5f);
        Assert.Equal(gems + 20, GameData.Instance.getGems());
        Assert.Equal(100, GameData.Instance.getPlayerRankPoints());
        Assert.Equal(1, GameData.Instance.getTournamentLeagueIndex("HORDE", 0));
        Assert.Empty(GameData.Instance.GetTournamentEndMessages());

        GameObject rankUp = panel.rankPointsHandler.RankUpPopup;
        Assert.True(rankUp.activeSelf);
        Tap(Tile<LiveEventsHordeTileHandler>("HORDE").PlayButton);
        TestScene.Run(1f);
        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Tap(rankUp.GetComponentInChildren<Button>().gameObject);
        Assert.False(rankUp.activeSelf);
        Tap(Tile<LiveEventsHordeTileHandler>("HORDE").PlayButton);
        // Not the first entry: it pays its fee (20 gems).
        GameObject.Find("StartButton").GetComponent<Button>().onClick.Invoke();
        RunUntilGame();
        ConsoleCommandManager.RunConsoleCommand("debugendgame true");
        HordeResultsScreen results = HordeModeController.Instance.resultsScreen;
        TapAtOnce(results.victoryPanel);
        TestScene.Run(3f);
        Tap(results.continueButton);
        Assert.False(results.rankPointsHandler.RankUpPopup.activeSelf);
        Assert.True(results.leaderboardsPopup.activeSelf);
        LeaveHordePopup(results);
    }

    // A place beyond every reward tier (51st of a room of 50 ranks) earns nothing instead of breaking the tile.
    [Fact]
    public void APlaceBeyondEveryRewardTierClaimsNothing()
    {
        OpenMenu();
        EndedTournament(60);
        OpenPanel();
        int gems = GameData.Instance.getGems(), coins = GameData.Instance.getCoins();
        Tap(Tile<TournamentResultTileHandler>("HORDE").claimButton);
        TestScene.Run(0.5f);
        Assert.Equal(new[] { gems, coins, 0 }, new[] { GameData.Instance.getGems(), GameData.Instance.getCoins(), GameData.Instance.getPlayerRankPoints() });
    }

    // The info button opens the event's info panel (one at a time); closing it frees the slot.
    [Fact]
    public void TheInfoButtonOpensOneInfoPanelAndClosingItFreesIt()
    {
        OpenMenu();
        LiveEventsPanelHandler panel = OpenPanel();
        LiveEventsTileHandler versus = Tile<LiveEventsTileHandler>("VERSUS");
        Tap(versus.InfoButton);
        LiveEventsInfoPanelHandler info = panel.CurrentInfoPanel;
        Assert.NotNull(info);
        Assert.Equal("LIVE_EVENTS_INFO_TITLE", info.PanelTitleText.text);
        Tap(Tile<LiveEventsTileHandler>("COOP").InfoButton);
        Assert.Same(info, panel.CurrentInfoPanel);
        Tap(info.GetComponentsInChildren<Button>().Single(b => b.name == "CloseButton").gameObject);
        TestScene.Run(0.1f);
        Assert.Null(panel.CurrentInfoPanel);
    }

    // The listed events schedule the events notification at the soonest end and the horde's an hour before.
    [Fact]
    public void TheEventsNotificationsAreScheduledAtTheSoonestEnd()
    {
        OpenMenu();
        long end = LiveEventsController.Instance.getUpcomingTimeOfNextEvent();
        Assert.Equal(end, GameData.Instance.getLiveEventNotificationTimestamp());
        var scheduled = Get<System.Collections.IDictionary>(PushNotificationsManager.Instance, "_scheduled");
        Assert.True(scheduled.Contains(LocalPushNotificationIds.NOTIFY_EVENTS));
        Assert.True(scheduled.Contains(LocalPushNotificationIds.NOTIFY_EVENTS_END));
    }

    // The console commands typed at the start: eventWepReq 0 lifts the weapon requirements, eventtype asks the
    // server for the tournaments again.
    [Fact]
    public void TheConsoleCommandsLiftWeaponRequirementsAndRequestTheEventsAgain()
    {
        OpenMenu();
        LiveEvent coop = Event("COOP");
        coop.requiredWeaponName = "WEAPON_DEFAULT";
        coop.requiredWeaponLevel = 99;
        Assert.False(LiveEventsController.Instance.isWeaponRequirementsMet(coop));
        ConsoleCommandManager.RunConsoleCommand("eventWepReq 0");
        Assert.True(LiveEventsController.Instance.isWeaponRequirementsMet(coop));
        ConsoleCommandManager.RunConsoleCommand("eventWepReq 1");
        Assert.False(LiveEventsController.Instance.isWeaponRequirementsMet(coop));

        ConsoleCommandManager.RunConsoleCommand("eventtype 2");
        Assert.False(LiveEventsController.Instance.isRequestTournamentsCompleted());
        TestScene.Run(0.3f);
        Assert.True(LiveEventsController.Instance.isRequestTournamentsCompleted());
        Assert.NotSame(coop, Event("COOP"));
    }

    // A paid entry: the fee popup takes the versus fee (100 coins) and starts the match; too few coins start nothing.
    // While a transition runs no match starts, and the fee stays with the player.
    [Fact]
    public void APaidEntryTakesTheFeeOnlyWhenTheMatchStarts()
    {
        OpenMenu();
        LiveEventsPanelHandler panel = OpenPanel();
        GameData.Instance.spendCoins(GameData.Instance.getCoins());
        void TapStart() => Tap(panel.EntranceFeePopup.GetComponentsInChildren<Button>().Single(b => b.name == "StartButton").gameObject);
        Tap(Tile<LiveEventsTileHandler>("VERSUS").PlayButton);
        Assert.True(panel.EntranceFeePopup.gameObject.activeSelf);
        TapStart();
        Assert.False(GameData.Instance.isLiveEventSession());

        GameData.Instance.addCoins(150, "test", false);
        TransitionManager.Instance.transitionTo("MainMenu");
        TapStart();
        Assert.Equal(150, GameData.Instance.getCoins());
        TestScene.Run(2f);

        panel = OpenPanel();
        Tap(Tile<LiveEventsTileHandler>("VERSUS").PlayButton);
        TapStart();
        Assert.Equal(50, GameData.Instance.getCoins());
        Assert.True(GameData.Instance.isLiveEventVersus());
    }

    // A versus tile's matchmaking: the global board's window around the player is fetched after his rank, so the
    // bots take the board's names.
    class SearchingTile : LiveEventsTileHandler
    {
        public void Search() { StartCoroutine(RequestTopGlobalScores()); }
        public List<PlayerRecord> Names { get { return _playerRecords; } }
    }

    [Fact]
    public void MatchmakingFetchesTheBoardsNamesForTheBots()
    {
        OpenMenu();
        SearchingTile tile = new GameObject("Tile").AddComponent<SearchingTile>();
        TestScene.Set(tile, "_liveEvent", Event("VERSUS"));
        tile.Search();
        TestScene.Run(1f);
        Assert.Equal(new[] { "Vega", "Orion", "Lyra", "Deneb", "Altair", "Rigel" }, tile.Names.Select(r => r.Name));
    }

    // With no event running the list is not asked for again on every frame; an event without
    // rewards has none (no phantom chest).
    [Fact]
    public void WithNoRunningEventTheListIsNotReRequestedAndAnEventWithoutRewardsHasNone()
    {
        OpenMenu();
        LiveEventsController controller = LiveEventsController.Instance;
        typeof(LiveEventsController).GetMethod("getTournamentsCompleted", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(controller, new object[] { true, new List<TournamentData>() });
        int asked = 0;
        for (int i = 0; i < 10; i++)
        {
            EngineHost.Step(0.2f);
            if (!controller.isRequestTournamentsCompleted()) asked++;
        }
        Assert.Equal(0, asked);

        LiveEvent coop = new LiveEvent { resourceName = "NoRewards" };
        typeof(LiveEventsController).GetMethod("initializeEventRewardsFromSWRVE", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(controller, new object[] { coop });
        Assert.Empty(coop.rewards);
    }

    // A group with an event of a type the game does not know builds its other tiles, opens their tabs and
    // is destroyed without error.
    [Fact]
    public void AGroupWithAnUnknownEventTypeIsBuiltAndDestroyed()
    {
        OpenMenu();
        LiveEventsPanelHandler panel = OpenPanel();
        MultiLiveEventsTileHandler group = Object.Instantiate(panel.liveEventsTilePrefab, panel.tileContainer.transform);
        group.SetEvents(new List<LiveEvent> { new LiveEvent { eventType = "RACE", tournamentId = 9 }, Event("VERSUS") }, panel, 9);
        Tap(group.buttonsContainer.GetComponentInChildren<LiveEventButtonHandler>().gameObject);
        Assert.True(group.tileContainer.GetComponentInChildren<LiveEventsTileHandler>().gameObject.activeSelf);
        group.OnSearchStateChange(true);
        group.HandleDestroy();
    }

    // A tile disabled without its object and enabled again runs one play-button timer, not two.
    [Fact]
    public void ATileEnabledAgainRunsOneTimer()
    {
        OpenMenu();
        OpenPanel();
        LiveEventsTileHandler versus = Tile<LiveEventsTileHandler>("VERSUS");
        versus.enabled = false;
        versus.enabled = true;
        TestScene.Run(0.1f);
        Assert.Equal(1, Running(versus, "TimerUpdate"));
    }

    // The rank points pop in with the spring ease the screen asks for.
    [Fact]
    public void TheRankPointsScaleInWithASpring()
    {
        LiveEventResultsScreen results = FinishBossFight();
        // The screen's own pops of the fight's three rewards are over.
        TestScene.Run(2f);
        results.StartCoroutine((System.Collections.IEnumerator)typeof(LiveEventResultsScreen).GetMethod("scaleInRankPoints", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(results, new object[] { 0f, 10 }));
        // The wait of the routine ends on the next frame; the reference pop starts with it.
        EngineHost.Step(0.05f);
        GameObject reference = new GameObject("Reference");
        iTween.ScaleFrom(reference, new System.Collections.Hashtable { { "scale", Vector3.one * 3f }, { "time", .5f }, { "ignoretimescale", true }, { "easetype", "spring" } });
        TestScene.Run(0.15f);
        Assert.Equal(reference.transform.localScale.x, results.rankPointsEarnedContainer.transform.localScale.x, 3);
        LeaveResults(results);
    }

    // The engine's running coroutines of the component named like routine.
    static int Running(MonoBehaviour owner, string routine)
    {
        var running = (System.Collections.IEnumerable)typeof(Coroutine).Assembly.GetType("UnityEngine.Coroutines")
            .GetField("s_Running", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        return running.Cast<Coroutine>().Count(c => Get<MonoBehaviour>(c, "m_Owner") == owner && !Get<bool>(c, "m_Done")
            && Get<System.Collections.IEnumerator>(c, "m_Routine").GetType().Name.Contains(routine));
    }

    // A season's results overdue with no place kept: the panel keeps one results checker, not one more a second.
    [Fact]
    public void OverdueResultsWithoutAPlaceKeepOneChecker()
    {
        OpenMenu();
        GameData.Instance.setLastLiveEventTournamentResult(1, 0, -1, 0);
        GameData.Instance.setLastTournamentEndTimestamp(Utils.getSystemTimestamp() - 1000);
        LiveEventsPanelHandler panel = OpenPanel();
        TestScene.Run(5f);
        Assert.True(Running(panel, "CheckingForResultsAvailability") <= 1);
    }
}
