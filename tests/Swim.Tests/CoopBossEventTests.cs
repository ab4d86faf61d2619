using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Coop defence through its waves and the boss-fight event, in the start's "Game" scene,
// joined as the game joins a live event (LiveEventsController.playLiveEvent), with the player's data in a temp folder.
public class CoopBossEventTests : GameDataTest
{
    public CoopBossEventTests()
    {
        // Logged, not thrown, as in the game: the first scene's tournament list.
        EngineHost.RethrowExceptions = false;
        EngineHost.RegisterScene("Game", GameScene.Create);
        Program.CreateFirstScene();
        EngineHost.Step(0f);
    }

    static LiveEvent Event(string type, string map, int tournamentId)
    {
        LiveEvent liveEvent = new LiveEvent { eventType = type, mapConfig = map, tournamentId = tournamentId, leagueIds = new[] { 1 } };
        liveEvent.endTimestamp = Utils.getSystemTimestamp() + 3600;
        liveEvent.rewards = new List<LiveEventReward> { new LiveEventReward(100, GameCurrency.COINS), new LiveEventReward(5, GameCurrency.GEMS), new LiveEventReward(200, GameCurrency.COINS) };
        liveEvent.rankPointsRewards = new List<int> { 10, 20, 40 };
        return liveEvent;
    }

    static void Join(LiveEvent liveEvent)
    {
        LiveEventsController.Instance.playLiveEvent(liveEvent);
        TestScene.Run(0.5f);
    }

    static LiveEventResultsScreen Results()
    {
        return LevelController.Instance.liveEventResultsScreen;
    }

    static LiveEventsInGameHelper Helper()
    {
        return GameObject.FindGameObjectWithTag("LiveEventsHelper").GetComponent<LiveEventsInGameHelper>();
    }

    static CoopEnemySpawner[] Spawners()
    {
        return Object.FindObjectsOfType<CoopEnemySpawner>();
    }

    // Each running spawner shows its own spawner's capsule (the map's A at (10,10), B at (50,10), C at (30,50)).
    static void AssertOwnCapsules()
    {
        string[] names = { "CoopCapsuleA(Clone)", "CoopCapsuleB(Clone)", "CoopCapsuleC(Clone)" };
        Vector3[] places = { new Vector3(10, 0, 10), new Vector3(50, 0, 10), new Vector3(30, 0, 50) };
        foreach (CoopEnemySpawner spawner in Spawners().Where(s => s.isActive()))
        {
            int index = System.Array.IndexOf(places, spawner.transform.position);
            Assert.Equal(names[index], spawner.transform.GetChild(0).name);
        }
    }

    // A 7 s countdown ("3", "2", "1"), then wave 1 starts two of the map's spawners (the third is blocked until
    // wave 2) and shows the generator's bar; when wave 1's 30 s are up wave 2 starts and its reward shows; the
    // generator's death ends the mode: the results show the waves survived, their rewards and rank points.
    [Fact]
    public void CoopRunsItsWavesUntilTheGeneratorFalls()
    {
        Random.InitState(3);
        Join(Event("COOP", "Config/LiveEvents/COOP/CoopMapConfig01", 4));
        CoopEventController coop = CoopEventController.Instance;
        FullScreenCountDownHandler countDown = Helper().coopFullScreenCountDownHandler;
        Assert.True(coop.IsPreparationTime());
        Assert.False(coop.generator.GetComponent<HealthHandler>().healthBarRoot.activeSelf);
        Assert.DoesNotContain(Spawners(), s => s.isActive());

        TestScene.Run(4f);
        Assert.Equal("3", countDown.counterText.text);
        TestScene.Run(3f);
        Assert.Equal(0, coop.GetWaveCount());
        Assert.True(coop.generator.GetComponent<HealthHandler>().healthBarRoot.activeSelf);
        Assert.Equal(2, Spawners().Count(s => s.isActive()));
        Assert.DoesNotContain(Spawners(), s => s.isActive() && s.waveBlocked > 0);
        Assert.All(Spawners().Where(s => s.isActive()), s => Assert.Equal(2, s.numberOfWaves));
        AssertOwnCapsules();

        TestScene.Run(30.6f);
        Assert.Equal(1, coop.GetWaveCount());
        Assert.True(Helper().waveClearedPanelHandlerSmall.gameObject.activeSelf);
        Assert.Equal("+100", Helper().waveClearedPanelHandlerSmall.rewardAmountText.text);
        Assert.All(Spawners().Where(s => s.isActive()), s => Assert.Equal(3, s.numberOfWaves));
        AssertOwnCapsules();

        HealthHandler generator = coop.generator.GetComponent<HealthHandler>();
        generator.getHit(Vector3.zero, generator.getMaxHealth(), DamageType.TYPE_NORMAL, null);
        TestScene.Run(2f);
        Assert.DoesNotContain(Spawners(), s => s.gameObject.activeInHierarchy);
        Assert.True(Results().resultsPanel.activeSelf);
        Assert.True(Results().successHeader.activeSelf);
        Assert.Equal(1, Results().resultsScreenRewardsProgressBar.getNumberOfGainedRewards());
        Assert.Equal(100, Results().resultsScreenRewardsProgressBar.getCoinsReward(0));
        Assert.Equal(10, GameData.Instance.getPlayerRankPoints());
    }

    // The event: the map's Rhino comes in with its actions and health; the HUD bar shows the event's three
    // rewards, gained as the boss loses health; the debug end beats it: success, every reward, their rank points
    // and the fight's time as the best time.
    [Fact]
    public void BossFightEventShowsDamageAsProgressAndEndsWithTheResults()
    {
        Join(Event("BOSSFIGHT", "Config/LiveEvents/BOSSFIGHT/BossFightEventMapConfig01", 5));
        BossBehaviour boss = Object.FindObjectOfType<BossBehaviour>();
        Assert.Equal(2, boss.BossFightConfig.ActionContainers.Count);
        Assert.IsType<RhinoChargeToPlayerAction>(boss.BossFightConfig.ActionContainers[0].Actions[2]);
        HealthHandler bossHealth = boss.GetComponent<HealthHandler>();
        Assert.Equal(1000, bossHealth.getMaxHealth());
        BossFightEventRewardProgressBar bar = Object.FindObjectOfType<BossFightEventRewardProgressBar>();
        Assert.True(bar.rewardContainers.All(c => c.rewardContainer.activeSelf));

        bossHealth.getHit(Vector3.zero, 400, DamageType.TYPE_NORMAL, LevelController.Instance.player);
        TestScene.Run(0.1f);
        Assert.Equal(1, bar.getNumberOfGainedRewards());
        Assert.True(bar.rewardContainers[0].checkmark.activeSelf);
        Assert.Equal(0.4f, Object.FindObjectOfType<BossFightEventObjectiveHandler>().GetProgress(), 2);

        LevelController.Instance.debugEndGame(true);
        TestScene.Run(7f);
        Assert.True(Results().resultsPanel.activeSelf);
        Assert.True(Results().successHeader.activeSelf);
        Assert.Equal(3, Results().resultsScreenRewardsProgressBar.getNumberOfGainedRewards());
        Assert.Equal(70, GameData.Instance.getPlayerRankPoints());
        Assert.True(GameData.Instance.getLiveEventBestTime(5) > 0);
    }

    // The player's fire hurts the event's Rhino; walked at the Rhino, the player is killed by it, which ends the boss fight
    // as a failure that keeps the rewards its damage reached.
    [Fact]
    public void PlayersDeathEndsTheBossFightWithTheRewardsReached()
    {
        Random.InitState(3);
        Join(Event("BOSSFIGHT", "Config/LiveEvents/BOSSFIGHT/BossFightEventMapConfig01", 5));
        HealthHandler bossHealth = Object.FindObjectOfType<BossBehaviour>().GetComponent<HealthHandler>();
        UnityEngine.UI.Button attack = GameObject.Find("AttackButton").GetComponent<UnityEngine.UI.Button>();
        for (int i = 0; i < 200 && bossHealth.getHealth() == 1000; i++) { attack.onClick.Invoke(); EngineHost.Step(0.05f); }
        Assert.True(bossHealth.getHealth() < 1000);                 // the player's fire hurts the Rhino
        bossHealth.getHit(Vector3.zero, 700, DamageType.TYPE_NORMAL, LevelController.Instance.player);
        Transform boss = bossHealth.transform, player = LevelController.Instance.player.transform;
        for (int i = 0; i < 3000 && !player.GetComponent<HealthHandler>().isDead(); i++) { TestScene.Drag(boss.position - player.position); EngineHost.Step(0.05f); }
        TestScene.Run(3f);

        Assert.True(Results().resultsPanel.activeSelf);
        Assert.True(Results().failureHeader.activeSelf);
        Assert.Equal(2, Results().resultsScreenRewardsProgressBar.getNumberOfGainedRewards());
        Assert.Equal(30, GameData.Instance.getPlayerRankPoints());
    }

    // Once the last coop player has spawned, each also has its teammates' skills, at their levels.
    [Fact]
    public void CoopPlayersShareTheirSkills()
    {
        Skill objectives = GameData.Instance.getSkills().PassiveFasterObjectiveCompletion;
        SessionPlayerGhostData rex = new SessionPlayerGhostData("Rex", 10, EPlayerClassType.PLAYER_CLASS_STANDARD, WeaponIds.WEAPON_PLAYER_DEFAULT, 0);
        rex.ghostSkills.Add(new GhostSkill(objectives.Id, 2));
        LiveEventsController.Instance.playLiveEvent(Event("COOP", "Config/LiveEvents/COOP/CoopMapConfig01", 4), new List<SessionPlayerGhostData> { rex });
        TestScene.Run(0.5f);
        PlayerSkillsData local = LevelController.Instance.player.GetComponent<PlayerSkillsData>();
        Assert.False(local.HaveSkill(objectives.Id));

        TestScene.Run(5f);
        Assert.Equal(2, LevelController.Instance.getPlayers().Count);
        Assert.True(local.HaveSkill(objectives.Id));
        Assert.Equal(objectives.Upgrades[0].valuesPerLevel[2], local.getSkillValue(objectives.Id));
    }

    // The first spawner started on the map's second wave: one enemy a wave, a wave a second, and the
    // wave's elite.
    static CoopEnemySpawner EliteSpawner(CoopEventLevelConfig config, int waves)
    {
        CoopEnemySpawner spawner = Spawners()[0];
        spawner.numberOfWaves = waves;
        spawner.numberOfEnemiesPerWave = 1;
        spawner.waveInterval = 1;
        spawner.enemiesSpawnTable = config.waves[1].enemySpawnConfig;
        spawner.spawnElite = true;
        spawner.eliteEnemy = config.waves[1].elites[0];
        spawner.initialize();
        spawner.startSpawner();
        return spawner;
    }

    // An elite spawned once stays in the level config, so the waves that reuse the last wave keep their elite.
    [Fact]
    public void EliteStaysInTheLevelConfigAfterItSpawned()
    {
        Join(Event("COOP", "Config/LiveEvents/COOP/CoopMapConfig01", 4));
        CoopEventLevelConfig config = (CoopEventLevelConfig)GameData.Instance.getEventLevelConfig();

        CoopEnemySpawner spawner = EliteSpawner(config, 1);
        TestScene.Run(1.5f);

        Assert.NotNull(Object.FindObjectOfType<EliteEnemyHandler>());
        Assert.Equal(EnemyIds.ENEMY_NONE, spawner.eliteEnemy.enemyId);
        Assert.Equal(3f, config.waves[1].elites[0].healthMultiplier);
        Assert.NotSame(config.waves[1].elites[0], spawner.eliteEnemy);
    }

    // A spawner whose waves never run out (-1) has the elite's slot in each wave: the elite comes
    // once, and the later slots take random enemies from the spawn table.
    [Fact]
    public void LaterEliteSlotsTakeRandomEnemies()
    {
        Join(Event("COOP", "Config/LiveEvents/COOP/CoopMapConfig01", 4));
        CoopEventLevelConfig config = (CoopEventLevelConfig)GameData.Instance.getEventLevelConfig();

        CoopEnemySpawner spawner = EliteSpawner(config, -1);
        TestScene.Run(4.5f);

        System.Func<string, int> count = field => (int)typeof(CoopEnemySpawner).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(spawner);
        Assert.True(count("_spawnedEnemyCount") >= 2);
        Assert.Equal(0, count("_failedSpawnCount"));
    }

    // The coop info panel shows the rewards around the progress reached (saved progress 4: rewards
    // 4 to 7 of 8 in its four places), each with its own rank points.
    [Fact]
    public void CoopInfoPanelShowsEachRewardWithItsOwnRankPoints()
    {
        LiveEvent liveEvent = Event("COOP", "Config/LiveEvents/COOP/CoopMapConfig01", 4);
        liveEvent.rewards = Enumerable.Range(1, 8).Select(i => new LiveEventReward(i * 100, GameCurrency.COINS)).ToList();
        liveEvent.rankPointsRewards = Enumerable.Range(1, 8).Select(i => i).ToList();
        GameData.Instance.setLiveEventProgress(4, 4);
        LiveEventsCoopTileHandler tile = EngineHost.CreatePrefab("CoopTile").AddComponent<LiveEventsCoopTileHandler>();
        TestScene.Set(tile, "_liveEvent", liveEvent);

        GameObject panelObject = new GameObject("CoopInfoPanel");
        panelObject.SetActive(false);
        LiveEventsCoopInfoPanelHandler panel = panelObject.AddComponent<LiveEventsCoopInfoPanelHandler>();
        panel.PanelTitleText = new GameObject("Title").AddComponent<Text>();
        panel.progressBar = new GameObject("Rewards").AddComponent<RewardProgressBar>();
        for (int i = 0; i < 4; i++)
        {
            panel.progressBar.rewardContainers.Add(new RewardProgressBar.RewardContainer { rewardContainer = new GameObject("Reward" + i) });
        }
        panelObject.SetActive(true);
        panel.SetEvent(liveEvent, null, tile, null, 0);

        Assert.Equal(4 + 5 + 6 + 7, panel.progressBar.getSumRankPointsReward(4));
        Assert.Equal(4, panel.progressBar.getSumRankPointsReward(1));
    }
}
