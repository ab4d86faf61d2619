using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The live events played from the start with the shipped data: the panel's tiles (their play buttons tapped), the
// "Game" scene's modes, the way back.
public partial class LiveEventsTests
{
    // The names on the events' global boards (server-data.txt), which the bots take.
    static readonly string[] BoardNames = { "Vega", "Orion", "Lyra", "Deneb", "Altair", "Rigel" };

    static void RunUntilGame()
    {
        for (int i = 0; i < 200 && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Game"; i++) EngineHost.Step(0.05f);
        TestScene.Run(2f);
    }

    static string[] GhostNames()
    {
        return GhostController.Instance.getSpawnedGhosts().Select(g => g.GetComponent<GhostHandler>().ghostName).ToArray();
    }

    // Coop (free): the search fills the tile's slots with teammates named from the board, who come in as ghosts; the
    // waves start after the countdown with the event's reward strip (100 coins, 5 gems, 200 coins); the generator's
    // fall shows the results.
    [Fact]
    public void CoopMatchesItsTeammatesAndRunsItsWavesWithTheRewardStrip()
    {
        OpenMenu();
        OpenPanel();
        LiveEventsCoopTileHandler tile = Tile<LiveEventsCoopTileHandler>("COOP");
        Tap(tile.PlayButton);
        TestScene.Run(2.1f);
        Assert.Contains(tile.namesTexts[1].text, BoardNames);
        RunUntilGame();
        TestScene.Run(1f);
        Assert.Equal(3, GhostNames().Length);
        Assert.All(GhostNames(), name => Assert.Contains(name, BoardNames));

        TestScene.Run(5f);
        CoopEventController coop = CoopEventController.Instance;
        Assert.Equal(0, coop.GetWaveCount());
        EndlesRewardsReward[] strip = Object.FindObjectOfType<LiveEventsInGameHelper>().endlesRewardsBar.rewardsObjects;
        Assert.Equal(new[] { "x100", "x5" }, new[] { strip[1].rewardAmount.text, strip[2].rewardAmount.text });
        HealthHandler generator = coop.generator.GetComponent<HealthHandler>();
        generator.getHit(Vector3.zero, generator.getMaxHealth(), DamageType.TYPE_NORMAL, null);
        TestScene.Run(2f);
        Assert.True(LevelController.Instance.liveEventResultsScreen.resultsPanel.activeSelf);
        LevelController.Instance.liveEventResultsScreen.backToMenu();
        TestScene.Run(2f);
    }

    // Versus (paid): the fee popup's start brings three opponents named from the board in as ghosts, whose console
    // commands run once the countdown is over.
    [Fact]
    public void VersusPlaysWithTheMatchedOpponentsAsGhosts()
    {
        OpenMenu();
        OpenPanel();
        GameData.Instance.addCoins(100, "test", false);
        Tap(Tile<LiveEventsVersusTileHandler>("VERSUS").PlayButton);
        GameObject.Find("StartButton").GetComponent<Button>().onClick.Invoke();
        RunUntilGame();
        Assert.Equal(3, GhostNames().Length);
        Assert.All(GhostNames(), name => Assert.Contains(name, BoardNames));
        TestScene.Run(4f);
        Assert.True(ConsoleCommandManager.RunConsoleCommand("gkill"));
        Assert.True(ConsoleCommandManager.RunConsoleCommand("gres"));
        Assert.True(ConsoleCommandManager.RunConsoleCommand("gmov"));
    }

    // A won horde run: Continue opens the league popup, whose board lists the players of the league's room the player
    // joined (server-data.txt: Deneb, Altair and Rigel in today's round) in their order; the next run's top three
    // show the board's best times.
    [Fact]
    public void AHordeWinShowsTheLeagueBoardInThePopup()
    {
        OpenMenu();
        OpenPanel();
        Tap(Tile<LiveEventsHordeTileHandler>("HORDE").PlayButton);
        RunUntilGame();
        ConsoleCommandManager.RunConsoleCommand("debugendgame true");
        TestScene.Run(3f);
        HordeResultsScreen results = HordeModeController.Instance.resultsScreen;
        results.victoryPanel.GetComponent<Button>().onClick.Invoke();
        TestScene.Run(3f);
        results.continueButton.GetComponent<Button>().onClick.Invoke();
        TestScene.Run(2f);
        Assert.True(results.leaderboardsPopup.activeSelf);
        LocalLeaderboardHandler league = results.GetComponent<HordeSendLeaderboardScore>().leaderboardHandler.local;
        string[] rows = league.contentPanel.GetComponentsInChildren<LeaderboardPlayerHandler>().Select(row => row.Name.text).ToArray();
        Assert.Equal(new[] { "Deneb", "Altair", "Rigel" }, rows.Where(name => BoardNames.Contains(name)));

        // Back to the menu past the reward chest; in the next run the top three show the league's best times.
        GameObject.Find("BackToMenu").GetComponent<Button>().onClick.Invoke();
        GameObject.Find("ChestContinue").GetComponent<Button>().onClick.Invoke();
        TestScene.Run(2f);
        GameData.Instance.addGems(20, "test", false);
        OpenPanel();
        Tap(Tile<LiveEventsHordeTileHandler>("HORDE").PlayButton);
        GameObject.Find("StartButton").GetComponent<Button>().onClick.Invoke();
        RunUntilGame();
        // The shown rows (the board's best three: the player and the league's, who may include earlier players' bests).
        string[] times = Object.FindObjectOfType<HordeTopPlayers>().GetComponentsInChildren<HordeTopPlayerObject>().Select(row => row.Points.text).ToArray();
        Assert.Equal(3, times.Length);
        Assert.Equal(times.OrderBy(time => time), times);
    }

    // The boss fight asks for the standard weapon at level 2: its tile shows the requirement and its play button is
    // off; eventWepReq 0 lifts it for the panel shown next.
    [Fact]
    public void TheWeaponRequirementBlocksTheEventUntilLifted()
    {
        OpenMenu();
        OpenPanel();
        LiveEventsTileHandler boss = Tile<LiveEventsTileHandler>("BOSSFIGHT");
        Assert.True(boss.RequirementsPanelRoot.activeSelf);
        Assert.Equal("WEAPON_DEFAULT", boss.RequirementTextLine1Ref.text);
        Assert.False(boss.PlayButton.GetComponent<Button>().interactable);

        ConsoleCommandManager.RunConsoleCommand("eventWepReq 0");
        TransitionManager.Instance.transitionTo("MainMenu");
        TestScene.Run(2f);
        OpenPanel();
        boss = Tile<LiveEventsTileHandler>("BOSSFIGHT");
        Assert.False(boss.RequirementsPanelRoot.activeSelf);
        Assert.True(boss.PlayButton.GetComponent<Button>().interactable);
    }

    // The seed's finished round: Nova, the player of the phone "nova-phone", came 2nd in yesterday's boss fight room of
    // league 1; his check-in fetches the result, the panel shows its tile, and claiming it pays its 20 gems once.
    [Fact]
    public void AFinishedTournamentShowsItsResultAndPaysOnce()
    {
        System.IO.Directory.CreateDirectory(SaveFolder);
        System.IO.File.WriteAllText(System.IO.Path.Combine(SaveFolder, "deviceUniqueIdentifier.txt"), "nova-phone");
        // The game starts afresh on that phone: the SDK's session of an earlier test is gone.
        Swim.Social.SocialSDK.Instance.CleanUp();
        OpenMenu();
        OpenPanel();
        TournamentResultTileHandler tile = Tile<TournamentResultTileHandler>("BOSSFIGHT");
        Assert.Equal("2", tile.playerTournamentPositionText.text);
        int gems = GameData.Instance.getGems();
        Tap(tile.claimButton);
        TestScene.Run(0.5f);
        SWIMManager.RequestGetMessages();
        TestScene.Run(0.5f);
        Assert.Equal(gems + 20, GameData.Instance.getGems());
        Assert.Empty(GameData.Instance.GetTournamentEndMessages());
    }

    // Back in the menu after a live event, a planet of the galaxy map plays its campaign mission.
    [Fact]
    public void ACampaignMissionAfterALiveEventPlaysAsACampaignMission()
    {
        FinishHordeRun().backToMenu();
        TestScene.Run(2f);
        GameObject.Find("GalaxyMapButton").GetComponent<Button>().onClick.Invoke();
        TestScene.Run(0.1f);
        GameObject.Find("Planet1").GetComponent<Button>().onClick.Invoke();
        TestScene.Run(0.1f);
        GameObject.Find("PlayButton").GetComponent<Button>().onClick.Invoke();
        TestScene.SkipIntro();
        Assert.False(GameData.Instance.isLiveEventSession());
        Assert.Same(GameData.Instance.getCampaign().Chapters[0].Missions[0], GameData.Instance.GetCurrentMission());
        Assert.Null(LevelController.Instance.liveEventResultsScreen);
    }
}
