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
    // waves start after the countdown with the event's reward strip (100 coins, 5 gems, 200 coins); the teammates' shots
    // and their gear (the profile's) hit the enemies, and neither the generator nor the player; the generator's fall to the enemies (lost) shows the results, whose buttons lead back to the menu, where the tile shows its
    // boards; played again, debugendgame true wins it.
    [Fact]
    public void CoopMatchesItsTeammatesAndRunsItsWavesWithTheRewardStrip()
    {
        // The first teammate's profile is drawn from this seed: homing missiles among its gear.
        Random.InitState(1);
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
        LiveEventResultsScreen results = LevelController.Instance.liveEventResultsScreen;
        HealthHandler[] defended = { coop.generator.GetComponent<HealthHandler>(), LevelController.Instance.player.GetComponent<HealthHandler>() };
        bool enemyHitByTeammate = false, gearUsed = false, enemyHitByGear = false;
        SkillSlot[] gear = GhostController.Instance.getSpawnedGhosts().SelectMany(g => g.GetComponent<GhostHandler>().getActivableSkillSlots()).ToArray();
        Assert.NotEmpty(gear);
        var enemies = new System.Collections.Generic.HashSet<HealthHandler>();  // also those lying dead, till taken again
        for (int i = 0; i < 6000 && !results.resultsPanel.activeSelf; i++)
        {
            EngineHost.Step(0.05f);
            Assert.All(defended, health => Assert.True(health.getLastAttackerNotCleared() == null || health.getLastAttackerNotCleared().GetComponent<GhostHandler>() == null));
            enemyHitByTeammate |= Object.FindObjectsOfType<AIHandler>().Any(enemy => enemy.GetComponent<HealthHandler>().getLastAttackerNotCleared()?.GetComponent<GhostHandler>() != null);
            gearUsed |= gear.Any(slot => slot.isInCooldown());
            enemies.UnionWith(Object.FindObjectsOfType<AIHandler>().Select(enemy => enemy.GetComponent<HealthHandler>()));
            enemyHitByGear |= enemies.Any(enemy => enemy.getTotalDamageFromGear() > 0f);
        }
        Assert.True(coop.generator.GetComponent<HealthHandler>().isDead());
        Assert.True(enemyHitByTeammate && gearUsed && enemyHitByGear);
        LeaveResults(results);
        PlayedBoards("COOP");

        Tap(Tile<LiveEventsCoopTileHandler>("COOP").PlayButton);
        RunUntilGame();
        ConsoleCommandManager.RunConsoleCommand("debugendgame true");
        TestScene.Run(2f);
        Assert.Equal(11, CoopEventController.Instance.GetWaveCount());
        LeaveResults(LevelController.Instance.liveEventResultsScreen);
    }

    // Horde (its first entry, free): the player holds his spot by AttackButton and the two grenade buttons while the map's
    // turrets shoot too; each wave brings all its enemies (every spawner's subwaves whole), each kill drops its coin (lying
    // or picked up), a shot whose target died before it arrived stops and is gone within a second, and clearing the last
    // wins.
    [Fact]
    public void HordeWavesBringAllTheirEnemiesAndAreClearedByPlay()
    {
        OpenMenu();
        OpenPanel();
        Tap(Tile<LiveEventsHordeTileHandler>("HORDE").PlayButton);
        RunUntilGame();
        HordeLevelConfig map = (HordeLevelConfig)GameData.Instance.getEventLevelConfig();
        HordeResultsScreen results = HordeModeController.Instance.resultsScreen;
        Vector3 spot = LevelController.Instance.player.transform.position;
        var stoppedSince = new System.Collections.Generic.Dictionary<BulletHandler, float>();
        for (int i = 0; i < 4000 && !results.gameObject.activeSelf; i++)
        {
            if (i % 10 == 0) for (int k = 0; k < 2; k++) GameObject.Find("SkillButton" + k).GetComponent<Button>().onClick.Invoke();
            TestScene.Fight(0.05f, spot);
            foreach (BulletHandler bullet in Object.FindObjectsOfType<BulletHandler>())
            {
                if (!bullet.gameObject.activeInHierarchy || bullet.MovementHandler.hasTarget()) stoppedSince.Remove(bullet);
                else if (!stoppedSince.ContainsKey(bullet)) stoppedSince[bullet] = Time.time;
                else Assert.True(Time.time - stoppedSince[bullet] < 1f);
            }
        }
        Assert.True(results.victoryPanel.activeSelf);
        Assert.Equal(map.spawners.Count * map.waves.Sum(wave => wave.numberOfSubwaves * wave.numberOfEnemiesPerSubwave), GameData.Instance.GetSessionEnemySpawnCount());
        Assert.Equal(GameData.Instance.GetSessionEnemySpawnCount(), CollectibleHandler.getCollectibles().Count + GameData.Instance.getSessionCollected(GameCurrency.COINS));
        TapAtOnce(results.victoryPanel);
        TestScene.Run(3f);
        Tap(results.continueButton);
        LeaveHordePopup(results);
    }

    // Versus (paid): the fee popup's start brings three opponents named from the board in as ghosts; the player walks at
    // the nearest by a drag, tapping AttackButton, till the time is up: his shots kill them, each kill counted for him on
    // the board, and his kills win the match (its victory panel), whose results' buttons lead back to the menu, where the
    // tile shows its boards. Played again, the player walks up to the opponents by a drag without firing: they outscore
    // him, and the lost match shows its results without the victory panel.
    [Fact]
    public void VersusPlaysWithTheMatchedOpponentsAsGhosts()
    {
        OpenMenu();
        OpenPanel();
        GameData.Instance.addCoins(1000, "test", false);
        Tap(Tile<LiveEventsVersusTileHandler>("VERSUS").PlayButton);
        GameObject.Find("StartButton").GetComponent<Button>().onClick.Invoke();
        RunUntilGame();
        Assert.Equal(3, GhostNames().Length);
        Assert.All(GhostNames(), name => Assert.Contains(name, BoardNames));
        LiveEventResultsScreen results = LevelController.Instance.liveEventResultsScreen;
        Button attack = GameObject.Find("AttackButton").GetComponent<Button>();
        for (int i = 0; i < 4000 && !results.gameObject.activeSelf; i++)
        {
            Vector3 at = LevelController.Instance.player.transform.position;
            GameObject ghost = GhostController.Instance.getSpawnedGhosts().OrderBy(g => g.GetComponent<HealthHandler>().isDead()).ThenBy(g => (g.transform.position - at).sqrMagnitude).First();
            attack.onClick.Invoke();
            TestScene.Drag(ghost.transform.position - at);
            EngineHost.Step(0.05f);
        }
        Assert.True(results.victoryPanel.activeSelf);
        Tap(results.victoryPanel);
        TestScene.Run(6f);
        LiveEventTopPlayerObject top = results.versusScoreContainer.boardScoreItems[0];
        Assert.Equal(new[] { GameData.Instance.getPlayerName(), VersusModeController.Instance.GetPlayerScore().ToString() }, new[] { top.nick.text, top.score.text });
        Assert.True(VersusModeController.Instance.GetPlayerScore() > 0);
        LeaveResults(results);
        PlayedBoards("VERSUS");

        // The match seeds its spawns from the clock and the ghosts' fights are random: a won match is left and played
        // again, up to five times, until one is lost.
        bool won = true;
        for (int match = 0; match < 5 && won; match++)
        {
            if (match > 0) { LeaveResults(results); OpenPanel(); }
            Tap(Tile<LiveEventsVersusTileHandler>("VERSUS").PlayButton);
            GameObject.Find("StartButton").GetComponent<Button>().onClick.Invoke();
            RunUntilGame();
            results = LevelController.Instance.liveEventResultsScreen;
            for (int i = 0; i < 4000 && !results.gameObject.activeSelf; i++)
            {
                TestScene.Drag(GhostController.Instance.getSpawnedGhosts()[0].transform.position - LevelController.Instance.player.transform.position);
                EngineHost.Step(0.05f);
            }
            won = results.victoryPanel.activeSelf;
        }
        Assert.False(won);
        Assert.Contains(VersusModeController.Instance.GetScores().Values, score => score > VersusModeController.Instance.GetPlayerScore());
        LeaveResults(results);
    }

    // Nova, the player of the phone "nova-phone", came 2nd in yesterday's boss fight room of league 1: his check-in
    // fetches the result, the panel shows its tile, and claiming it pays its 20 gems and 30 rank points once. Then two
    // won horde runs, each victory panel tapped at once: Continue opens the league popup, whose board lists the players
    // of the league's room he joined (server-data.txt: Deneb, Altair and Rigel in today's round) in their order; the
    // second win raises his rank, and the rank-up popup's Continue opens the league popup. The second run's top three
    // show the board's best times.
    [Fact]
    public void NovaClaimsHisRoundAndHisHordeWinsShowTheLeagueBoardInThePopup()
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
        Assert.Equal(new[] { gems + 20, 30 }, new[] { GameData.Instance.getGems(), GameData.Instance.getPlayerRankPoints() });
        Assert.Empty(GameData.Instance.GetTournamentEndMessages());

        for (int run = 0; run < 2; run++)
        {
            Tap(Tile<LiveEventsHordeTileHandler>("HORDE").PlayButton);
            // The second entry pays its fee (20 gems).
            if (run > 0) GameObject.Find("StartButton").GetComponent<Button>().onClick.Invoke();
            RunUntilGame();
            if (run > 0)
            {
                // The shown rows (the board's best three: the player and the league's, who may include earlier players' bests).
                string[] times = Object.FindObjectOfType<HordeTopPlayers>().GetComponentsInChildren<HordeTopPlayerObject>().Select(row => row.Points.text).ToArray();
                Assert.Equal(3, times.Length);
                Assert.Equal(times.OrderBy(time => time), times);
            }
            ConsoleCommandManager.RunConsoleCommand("debugendgame true");
            HordeResultsScreen results = HordeModeController.Instance.resultsScreen;
            TapAtOnce(results.victoryPanel);
            TestScene.Run(3f);
            Tap(results.continueButton);
            Assert.Equal(run > 0, results.rankPointsHandler.RankUpPopup.activeSelf);
            if (run > 0) Tap(results.rankPointsHandler.RankUpPopup.GetComponentInChildren<Button>().gameObject);
            TestScene.Run(1f);
            Assert.True(results.leaderboardsPopup.activeSelf);
            string[] rows = PopupRows(results.GetComponent<HordeSendLeaderboardScore>().leaderboardHandler);
            Assert.Equal(new[] { "Deneb", "Altair", "Rigel" }, rows.Where(name => BoardNames.Contains(name)));
            Assert.Contains("Nova", rows);

            LeaveHordePopup(results);
            OpenPanel();
        }
    }

    // The boss tile (LiveEventsBossFightTileHandler) shows its level's title and its rewards bar, and its info panel
    // the fight's rewards, with their rank points (10, 20, 40); each event tile's bar and the info panel show their three
    // rewards. The fight asks for the standard weapon at level 2: the tile shows the requirement and its play button is
    // off; eventWepReq 0 lifts it for the panel shown next. A lost fight's results lead to the fight again (Again) and
    // back to the menu.
    [Fact]
    public void TheBossTileShowsItsFightWhichTheWeaponRequirementBlocksUntilLifted()
    {
        OpenMenu();
        LiveEventsPanelHandler panel = OpenPanel();
        LiveEventsBossFightTileHandler boss = Tile<LiveEventsBossFightTileHandler>("BOSSFIGHT");
        Assert.Equal("BOSSFIGHT_TITLE_LEVEL_1", boss.TypeTitleText.text);
        Assert.Equal(new[] { "+10", "+20", "+40" }, boss.RewardRankPoints.Select(t => t.text));
        // Each event's tile and the boss's info panel show their three rewards.
        Assert.All(new[] { "HORDE", "VERSUS", "COOP", "BOSSFIGHT" }, type => Assert.Equal(3, ShownRewards(Tile<LiveEventsTileHandler>(type).RewardProgressBarHandler)));
        Tap(boss.InfoButton);
        RewardProgressBar info = ((LiveEventsBossFightInfoPanelHandler)panel.CurrentInfoPanel).RewardProgressBarHandler;
        Assert.Equal(new[] { 70, 3 }, new[] { info.getSumRankPointsReward(3), ShownRewards(info) });
        Assert.True(boss.RequirementsPanelRoot.activeSelf);
        Assert.Equal("WEAPON_DEFAULT", boss.RequirementTextLine1Ref.text);
        Assert.False(boss.PlayButton.GetComponent<Button>().interactable);

        ConsoleCommandManager.RunConsoleCommand("eventWepReq 0");
        TransitionManager.Instance.transitionTo("MainMenu");
        TestScene.Run(2f);
        OpenPanel();
        boss = Tile<LiveEventsBossFightTileHandler>("BOSSFIGHT");
        Assert.False(boss.RequirementsPanelRoot.activeSelf);
        Assert.True(boss.PlayButton.GetComponent<Button>().interactable);

        Tap(boss.PlayButton);
        RunUntilGame();
        for (int run = 0; run < 2; run++)
        {
            ConsoleCommandManager.RunConsoleCommand("debugendgame false");
            TestScene.Run(3f);
            LiveEventResultsScreen results = LevelController.Instance.liveEventResultsScreen;
            Assert.True(results.failureHeader.activeSelf);
            Tap(run == 0 ? results.repeatButton : results.backToMenuButton);
            TestScene.Run(2f);
        }
        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    static int ShownRewards(RewardProgressBar bar)
    {
        return bar.rewardContainers.Count(reward => reward.rewardContainer.activeSelf);
    }

    // Back in the menu after a live event, a planet of the galaxy map plays its campaign mission.
    [Fact]
    public void ACampaignMissionAfterALiveEventPlaysAsACampaignMission()
    {
        LeaveResults(FinishBossFight());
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
