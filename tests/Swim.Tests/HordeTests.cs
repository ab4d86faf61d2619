using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// A horde live event in the start's "Game" scene, joined as the game joins it (LiveEventsController.playLiveEvent
// through TransitionManager), with the player's data in a temp folder and the social server's seed data (tournament 1,
// leagues 101-103; board 900 stands for the event's global board).
public class HordeTests : GameDataTest, System.IDisposable
{
    // The level goes with the engine's reset: its screens' OnDisable may then find it gone, as a scene unload can.
    void System.IDisposable.Dispose()
    {
        EngineHost.RethrowExceptions = false;
        Dispose();
    }

    const string MapConfig = "Config/LiveEvents/HORDE/HordeTestMap";

    public HordeTests()
    {
        EngineHost.RegisterScene("Game", GameScene.Create);
        Program.CreateFirstScene();
        EngineHost.Step(0f);
        TestScene.Run(0.3f);
    }

    // The map: one spawner and one turret; two waves of two subwaves of two enemies, 1 s apart, after a 3 s break.
    static HordeLevelConfig Map()
    {
        var map = ScriptableObject.CreateInstance<HordeLevelConfig>();
        map.spawners.Add(new HordeLevelConfig.HordeSpawnerConfig { spawnerPosition = new Vector2(30f, 0f) });
        map.turretsPosition.Add(new Vector2(-10f, 0f));
        for (int i = 0; i < 2; i++)
        {
            var wave = new HordeLevelConfig.HordeWaveConfig
            {
                waveBreakTime = 3f, numberOfSubwaves = 2, numberOfEnemiesPerSubwave = 2, enemiesLimitPerSpawner = 4,
                subwaveInterval = 1f, healthMultiplier = 2f,
            };
            wave.enemySpawnConfig.Add(new EnemySpawnConfig { enemyId = EnemyIds.ENEMY_SPIDER_JUNGLE });
            map.waves.Add(wave);
        }
        EngineHost.SetResource(MapConfig, map);
        return map;
    }

    static LiveEvent Event()
    {
        var liveEvent = new LiveEvent
        {
            eventType = "HORDE", tournamentId = 1, leagueIds = new[] { 101, 102, 103 }, globalLeaderboardId = 900,
            mapConfig = MapConfig, startTimestamp = Utils.getSystemTimestamp() - 60, endTimestamp = Utils.getSystemTimestamp() + 3600,
            duration = 86400,
        };
        liveEvent.rewards.Add(new LiveEventReward(100, GameCurrency.COINS));
        liveEvent.rewards.Add(new LiveEventReward(5, GameCurrency.GEMS));
        liveEvent.rankPointsRewards.AddRange(new[] { 10, 20 });
        return liveEvent;
    }

    static void Join()
    {
        Map();
        // The event as the live events list holds it (the served event list is not this test's).
        LiveEvent liveEvent = Event();
        TestScene.Set(LiveEventsController.Instance, "_events", new List<LiveEvent> { liveEvent });
        LiveEventsController.Instance.playLiveEvent(liveEvent);
        RunUntil(() => HordeModeController.Instance != null && LevelController.Instance.player.activeSelf);
    }

    static GameObject[] Enemies()
    {
        return Object.FindObjectsOfType<HealthHandler>().Where(h => h.GetComponent<AIHandler>() != null).Select(h => h.gameObject).ToArray();
    }

    static void RunUntil(System.Func<bool> condition)
    {
        for (int i = 0; i < 200 && !condition(); i++) EngineHost.Step(0.05f);
        Assert.True(condition());
    }

    static void KillAll()
    {
        foreach (GameObject enemy in Enemies()) enemy.SetActive(false);
    }

    static HordeResultsScreen Results()
    {
        return HordeModeController.Instance.resultsScreen;
    }

    // The waves come in subwaves (each within the spawner's limit, enemies with the wave's health), the next wave
    // after the last is cleared; the timer runs; clearing the last wave wins: time as best time, both rewards and
    // their rank points, claimed on the way back to the menu.
    [Fact]
    public void HordeWavesComeInSubwavesAndClearingTheLastWins()
    {
        int rankPoints = GameData.Instance.getPlayerRankPoints();
        Join();
        RunUntil(() => Enemies().Length > 0);
        Assert.Equal(2, Enemies().Length);
        Assert.All(Enemies(), e => Assert.Equal(60, e.GetComponent<HealthHandler>().getMaxHealth()));
        TestScene.Run(1f);
        Assert.Equal(4, Enemies().Length);
        TestScene.Run(2f);
        Assert.Equal(4, Enemies().Length);

        KillAll();
        TestScene.Run(0.5f);
        Assert.Empty(Enemies());
        RunUntil(() => Enemies().Length > 0);
        Assert.Equal(2, Enemies().Length);
        Assert.False(Results().gameObject.activeSelf);
        Text timer = Object.FindObjectOfType<HordeTimer>().timerText;
        Assert.Equal(HordeModeController.Instance.getHordeTimeString(), timer.text);
        float time = HordeModeController.Instance.getHordeTime();
        Assert.InRange(time, 5.5f, 7f);

        TestScene.Run(1f);
        KillAll();
        TestScene.Run(0.2f);
        Assert.True(Results().gameObject.activeSelf);
        Assert.True(Results().victoryPanel.activeSelf);
        float endTime = HordeModeController.Instance.getHordeTime();
        TestScene.Run(5.5f);
        Assert.Equal(endTime, HordeModeController.Instance.getHordeTime());
        Assert.True(Results().resultsPanel.activeSelf);
        Assert.True(Results().successHeader.activeSelf);
        Assert.Equal(HordeModeController.Instance.getHordeTimeString(endTime), Results().currentScore.text);
        Assert.True(Results().newHighScore.activeSelf);
        Assert.Equal(endTime, GameData.Instance.getLiveEventBestTime(1));
        Assert.Equal(2, Results().resultsScreenRewards.getNumberOfGainedRewards());
        Assert.Equal(rankPoints + 30, GameData.Instance.getPlayerRankPoints());

        int coins = GameData.Instance.getCoins();
        int gems = GameData.Instance.getGems();
        Results().backToMenuButton.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(coins + 100, GameData.Instance.getCoins());
        Assert.Equal(gems + 5, GameData.Instance.getGems());
        Assert.Equal(2, GameData.Instance.getLiveEventProgress(1));
        Assert.True(GameData.Instance.isLiveEventFinished(1));
    }

    // The player's death fails the run: the failure screen, then the results with the leaderboard; the time is no best
    // time and the rank points are only those of the waves cleared.
    [Fact]
    public void ThePlayersDeathFailsTheRunWithoutABestTime()
    {
        int rankPoints = GameData.Instance.getPlayerRankPoints();
        Join();
        RunUntil(() => Enemies().Length == 4);
        KillAll();
        TestScene.Run(0.5f);
        LevelController.Instance.player.GetComponent<HealthHandler>().setHealth(0f);
        TestScene.Run(1f);
        Assert.False(Results().gameObject.activeSelf);
        TestScene.Run(1.5f);
        Assert.True(Results().failureScreen.gameObject.activeSelf);
        Assert.False(Results().resultsPanel.activeSelf);
        TestScene.Run(5f);
        Assert.True(Results().gameObject.activeSelf);
        Assert.True(Results().failureHeader.activeSelf);
        Assert.True(Results().LeaderboardsContainer.gameObject.activeSelf);
        Assert.False(Results().currentScoreContainer.activeSelf);
        Assert.True(GameData.Instance.getLiveEventBestTime(1) < 0);
        Assert.Equal(1, Results().resultsScreenRewards.getNumberOfGainedRewards());
        Assert.Equal(rankPoints + 10, GameData.Instance.getPlayerRankPoints());
    }

    // A destroyed turret stops shooting and shows its repair circle; standing in it for its repair time brings it
    // back at full health.
    [Fact]
    public void ADestroyedTurretIsRepairedInItsCircle()
    {
        Join();
        HordeTurretHandler turret = Object.FindObjectOfType<HordeTurretHandler>();
        HealthHandler health = turret.GetComponent<HealthHandler>();
        Assert.Equal(new Vector3(-10f, 0f, 0f), turret.transform.position);
        health.getHit(Vector3.zero, health.getMaxHealth() * 2f, DamageType.TYPE_DEFAULT, null);
        TestScene.Run(0.1f);
        Assert.False(turret.GetComponent<TurretAI>().enabled);
        ObjectiveCircle circle = turret.GetComponentInChildren<ObjectiveCircle>();
        Assert.True(circle.gameObject.activeSelf);
        Assert.True(turret.progressBase.activeSelf);

        LevelController.Instance.player.transform.position = turret.transform.position + new Vector3(2f, 0f, 0f);
        TestScene.Run(turret.timeToHeal / 2f);
        Assert.InRange(turret.progressFill.fillAmount, 0.4f, 0.6f);
        Assert.False(turret.GetComponent<TurretAI>().enabled);
        TestScene.Run(turret.timeToHeal / 2f + 0.2f);
        Assert.True(turret.GetComponent<TurretAI>().enabled);
        Assert.Equal(health.getMaxHealth(), health.getHealth());
        Assert.False(turret.progressBase.activeSelf);
    }

    // A win sends the time (hundredths) to the event's global board and to the player's tournament board (joining
    // the league first), stores the position and lets Continue through; the in-game top three then show the best
    // times of the board as minutes, seconds and hundredths (83.05 s as "01:23.05").
    [Fact]
    public void AWinsTimeIsSentToTheTournamentsBoardAndTheTopThreeShowIt()
    {
        Join();
        TestScene.Run(1f);
        TestScene.Set(LiveEventsController.Instance, "_events", new List<LiveEvent> { GameData.Instance.getSessionLiveEvent() });
        ConsoleCommandManager.RunConsoleCommand("debugendgame true");
        TestScene.Run(2f);
        int score = (int)(HordeModeController.Instance.getHordeTime() * 100);
        HordeSendLeaderboardScore sender = Results().GetComponent<HordeSendLeaderboardScore>();
        Assert.True(sender.continueButton.interactable);
        PlayerData.LastTournamentResult result = GameData.Instance.getLastLiveEventTournamentsResults().Last();
        Assert.Equal(1, result.tournamentId);
        Assert.True(result.playerPosition >= 0);

        int board = 0;
        PlayerRecord mine = null;
        LeaderboardController.Instance.GetLeaderboardId(1, (ok, id) => board = id);
        TestScene.Run(0.2f);
        Assert.True(board > 0);
        LeaderboardController.Instance.getPlayerScore(board, (ok, record) => mine = record);
        TestScene.Run(0.2f);
        Assert.True(mine.Score >= score);

        // The tournament ranks the lowest time first: the player's row shows his time in minutes, seconds and hundredths.
        HordeTopPlayers top = Object.FindObjectsOfType<HordeTopPlayers>().Single();
        top.gameObject.SetActive(false);
        top.gameObject.SetActive(true);
        TestScene.Run(0.5f);
        HordeTopPlayerObject row = top.GetComponentsInChildren<HordeTopPlayerObject>().First(r => r.Points.color.Equals(Color.white));
        System.TimeSpan time = System.TimeSpan.FromMilliseconds(mine.Score * 10);
        Assert.Equal(string.Format("{0:00}:{1:00}.{2:00}", time.Minutes, time.Seconds, time.Milliseconds / 10), row.Points.text);

        // A board answer of 83.05 s shows as 01:23.05, hundredths below ten included.
        typeof(HordeTopPlayers).GetMethod("DisplayTopPlayers", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Invoke(top, new object[] { true, new List<PlayerRecord> { new PlayerRecord { Name = "Vega", Score = 8305, IsPlayer = true } } });
        Assert.Equal("01:23.05", row.Points.text);
    }

    // Results shown again with more waves gained (as after a revive): the first newly gained wave gets its rank
    // points popup, and only the new waves' points are added.
    [Fact]
    public void ResultsShownAgainPopTheRankPointsOfTheNewlyGainedWaves()
    {
        int rankPoints = GameData.Instance.getPlayerRankPoints();
        Join();
        RunUntil(() => Enemies().Length == 4);
        KillAll();
        TestScene.Run(0.5f);
        Results().showResults(false);
        TestScene.Run(8f);
        Assert.Equal(rankPoints + 10, GameData.Instance.getPlayerRankPoints());

        TestScene.Set(HordeModeController.Instance, "_wavesCleared", 2);
        Results().showHordeResults(true);
        Text earned = Results().rankPointsHandler.rankPointsEarnedText;
        Assert.False(earned.gameObject.activeSelf);
        TestScene.Run(2f);
        Assert.True(earned.gameObject.activeSelf);
        Assert.Equal("+20", earned.text);
        Assert.Equal(rankPoints + 30, GameData.Instance.getPlayerRankPoints());
    }
}
