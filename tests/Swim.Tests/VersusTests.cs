using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Versus (deathmatch) and ghosts: the start's "Game" scene joined through LiveEventsController.playLiveEvent
// with the session's ghosts, as the event tile joins it; the map is Config/LiveEvents/VERSUS/VersusMapConfig01.
public class VersusTests : GameDataTest
{
    public VersusTests()
    {
        // The first scene's services answer the live events controller's requests in their own time: logged, as
        // in the game.
        EngineHost.RethrowExceptions = false;
        EngineHost.RegisterScene("Game", GameScene.Create);
        Program.CreateFirstScene();
        EngineHost.Step(0f);
    }

    static LiveEvent Versus(string map = "Config/LiveEvents/VERSUS/VersusMapConfig01")
    {
        LiveEvent liveEvent = new LiveEvent();
        liveEvent.eventType = "VERSUS";
        // The seed's versus tournament and its leagues.
        liveEvent.tournamentId = 2;
        liveEvent.leagueIds = new[] { 201, 202, 203 };
        liveEvent.mapConfig = map;
        liveEvent.endTimestamp = Utils.getSystemTimestamp() + 3600;
        liveEvent.rewards = new List<LiveEventReward> { new LiveEventReward(10, GameCurrency.COINS), new LiveEventReward(20, GameCurrency.COINS), new LiveEventReward(2, GameCurrency.GEMS) };
        liveEvent.rankPointsRewards = new List<int> { 1, 2, 3 };
        return liveEvent;
    }

    static SessionPlayerGhostData Ghost(string name, int team)
    {
        return new SessionPlayerGhostData(name, 1, EPlayerClassType.PLAYER_CLASS_STANDARD, WeaponIds.WEAPON_PLAYER_DEFAULT, team);
    }

    // Joins the versus event with two ghosts and lets the beacons bring everybody in.
    void Join(LiveEvent liveEvent = null)
    {
        LiveEventsController.Instance.playLiveEvent(liveEvent ?? Versus(), new List<SessionPlayerGhostData> { Ghost("Rex", 4), Ghost("Nova", 5) });
        TestScene.Run(2f);
    }

    static List<GameObject> Ghosts()
    {
        return GhostController.Instance.getSpawnedGhosts();
    }

    static void Kill(GameObject victim, GameObject attacker)
    {
        HealthHandler health = victim.GetComponent<HealthHandler>();
        health.getHit(Vector3.zero, health.getHealth() + 1f, DamageType.TYPE_NORMAL, attacker);
    }

    [Fact]
    public void CountdownMatchKillsRespawnAndResults()
    {
        Join();
        // The ghosts spawn at places picked from the clock, so their own fights would decide the score: they stand still.
        foreach (GameObject ghost in Ghosts()) ghost.GetComponent<GhostAI>().enabled = false;
        VersusModeController versus = VersusModeController.Instance;
        GameObject player = LevelController.Instance.player;
        Assert.Equal(2, Ghosts().Count);
        Assert.True(player.GetComponent<PlayerController>().isPlayerDisabled());
        TestScene.Run(4f);
        Assert.False(player.GetComponent<PlayerController>().isPlayerDisabled());
        Assert.Equal("START_DEATHMATCH", LiveEventsHelper().coopFullScreenCountDownHandler.counterText.text);

        GameObject rex = Ghosts().First(g => g.GetComponent<GhostHandler>().ghostName == "Rex");
        Kill(rex, player);
        EngineHost.Step(0.05f);
        string name = GameData.Instance.getPlayerName();
        Assert.Equal(1, versus.GetPlayerScore());
        Assert.Equal("+20", LiveEventsHelper().waveClearedPanelHandlerSmall.rewardAmountText.text);
        Kill(player, rex);
        EngineHost.Step(0.05f);
        Assert.Equal(1, versus.GetScores()["Rex"]);
        Assert.Equal(1, versus.getPlayerDeathCount());

        TestScene.Run(3.2f);
        Assert.False(player.GetComponent<HealthHandler>().isDead());
        Assert.True(player.GetComponent<HealthHandler>().isGodModeActive());
        Assert.False(rex.GetComponent<HealthHandler>().isDead());

        // Time up: a tie with Rex still wins; the results list the kills and grant the kill's rank points once.
        LiveEventResultsScreen results = LevelController.Instance.liveEventResultsScreen;
        TestScene.Run(versus.matchTimeLimit - 10f);
        Assert.False(results.gameObject.activeSelf);
        TestScene.Run(6f);
        Assert.True(results.victoryPanel.activeSelf);
        TestScene.Run(5.5f);
        Assert.True(results.resultsPanel.activeSelf);
        Assert.Equal(new[] { name, "Rex", "Nova" }, results.versusScoreContainer.boardScoreItems.Take(3).Select(r => r.nick.text));
        Assert.Equal(2, GameData.Instance.getPlayerRankPoints());
    }

    static float Flat(Vector3 a, Vector3 b)
    {
        return new Vector2(a.x - b.x, a.z - b.z).magnitude;
    }

    // Each ghost comes down with its beacon onto a spawn of the map, under its name and team; it waits out the
    // countdown, then its AI moves it (to an item or a fight); killed, it comes back 3 s later on a spawn with
    // god mode. The device writes decimals with a comma, and the remote config's ghost multipliers of 1.0 leave the
    // ghosts as strong as the player.
    [Fact]
    public void GhostsSpawnFromBeaconsMoveOnceTheMatchRunsAndRespawn()
    {
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        Join();
        List<Vector2> spawns = GameData.Instance.getEventLevelConfig().spawnPositions;
        GameObject player = LevelController.Instance.player;
        Assert.Equal(new[] { "Rex", "Nova" }, Ghosts().Select(g => g.GetComponent<PlayerController>().playerNameText.text));
        Assert.Equal(new[] { 4, 5 }, Ghosts().Select(g => g.GetComponent<PlayerController>().teamID));
        Assert.All(Ghosts(), g => Assert.Contains(spawns, s => Flat(g.transform.position, new Vector3(s.x, 0f, s.y)) < 0.01f));
        Assert.All(Ghosts(), g => Assert.Contains(g, LevelController.Instance.getPlayers()));
        Assert.All(Ghosts(), g => Assert.Equal(player.GetComponent<HealthHandler>().getMaxHealth(), g.GetComponent<HealthHandler>().getMaxHealth()));

        GameObject rex = Ghosts()[0];
        Vector3 spawned = rex.transform.position;
        TestScene.Run(1.5f);
        Assert.Equal(spawned, rex.transform.position);
        TestScene.Run(3.5f);
        Assert.True(Flat(rex.transform.position, spawned) > 3f);

        Kill(rex, player);
        TestScene.Run(2.9f);
        Assert.True(rex.GetComponent<HealthHandler>().isDead());
        TestScene.Run(0.2f);
        Assert.False(rex.GetComponent<HealthHandler>().isDead());
        Assert.True(rex.GetComponent<HealthHandler>().isGodModeActive());
        Assert.Contains(spawns, s => Flat(rex.transform.position, new Vector3(s.x, 0f, s.y)) < 0.5f);
    }

    // The ghost commands act on the ghost that registered them last (Nova): gres puts it back at a point, gmov
    // sends it there (with its AI off), gkill kills it, the kill going to the player who last hit it, and it
    // respawns.
    [Fact]
    public void ConsoleCommandsMoveRespawnAndKillTheGhost()
    {
        Join();
        TestScene.Run(4f);
        GameObject nova = Ghosts()[1];
        GameObject player = LevelController.Instance.player;

        // A first death by the player's hit (gkill leaves no attack source of its own for the kill feed).
        Kill(nova, player);
        TestScene.Run(3.1f);
        Assert.True(ConsoleCommandManager.RunConsoleCommand("gres 25 35"));
        TestScene.Run(0.1f);
        Assert.True(Flat(nova.transform.position, new Vector3(25f, 0f, 35f)) < 0.5f);

        nova.GetComponent<GhostAI>().enabled = false;
        Assert.True(ConsoleCommandManager.RunConsoleCommand("gmov 30 30"));
        TestScene.Run(3f);
        Assert.True(Flat(nova.transform.position, new Vector3(30f, 0f, 30f)) < 1f);

        Assert.True(ConsoleCommandManager.RunConsoleCommand("gkill"));
        EngineHost.Step(0.05f);
        Assert.True(nova.GetComponent<HealthHandler>().isDead());
        Assert.Equal(2, VersusModeController.Instance.GetPlayerScore());
        TestScene.Run(3.1f);
        Assert.False(nova.GetComponent<HealthHandler>().isDead());
    }

    // A ghost uses its gear through its own skill slot (the slot once had no health handler to check).
    [Fact]
    public void AGhostUsesItsGear()
    {
        // The item the gear deploys, as a level's prefab (a weapon crate here).
        GameObject crate = EngineHost.CreatePrefab("Crate");
        crate.AddComponent<EquipWeapon>().weaponId = WeaponIds.WEAPON_PLAYER_SHOTGUN;
        EngineHost.SetResource("Prefabs/Skills/PLAYER_SKILL_GRENADE", crate);
        SessionPlayerGhostData rex = Ghost("Rex", 4);
        rex.ghostSkills.Add(new GhostSkill("GEAR_GRENADE", 0));
        LiveEventsController.Instance.playLiveEvent(Versus(), new List<SessionPlayerGhostData> { rex });
        TestScene.Run(6f);
        SkillSlot slot = Ghosts()[0].GetComponent<GhostHandler>().getActivableSkillSlots().Single();
        Assert.Equal(SkillIds.PLAYER_SKILL_GRENADE, slot.id);
        slot.activated();
        Assert.True(slot.isInCooldown());
    }

    // A map the host gives: the spawns, and the items named (none by default).
    static string Map(params Vector2[] spawns)
    {
        VersusLiveEventLevelConfig map = ScriptableObject.CreateInstance<VersusLiveEventLevelConfig>();
        map.mapSize = new Vector2(60f, 60f);
        map.spawnPositions = spawns.ToList();
        EngineHost.SetResource("Config/LiveEvents/TestMap", map);
        return "Config/LiveEvents/TestMap";
    }

    // Two players respawning together take two spawns, the first one's spawn being reserved (the
    // reservation once marked the index in the list of acceptable spawns, not in the map's).
    [Fact]
    public void PlayersRespawningTogetherTakeDifferentSpawns()
    {
        LiveEventsController.Instance.playLiveEvent(Versus(Map(new Vector2(10f, 10f), new Vector2(50f, 50f))), new List<SessionPlayerGhostData> { Ghost("Rex", 4) });
        TestScene.Run(6f);
        GameObject player = LevelController.Instance.player;
        GameObject rex = Ghosts()[0];
        for (int seed = 0; seed < 4; seed++)
        {
            Random.InitState(seed);
            Kill(rex, player);
            Kill(player, rex);
            TestScene.Run(3.3f);
            Assert.False(player.GetComponent<HealthHandler>().isDead());
            Assert.False(rex.GetComponent<HealthHandler>().isDead());
            Assert.True(Flat(player.transform.position, rex.transform.position) > 30f);
            // Out of the respawn's god mode.
            TestScene.Run(4f);
        }
    }

    // A map with no power-up items starts its match.
    [Fact]
    public void AMapWithoutPowerUpsStartsItsMatch()
    {
        LiveEventsController.Instance.playLiveEvent(Versus(Map(new Vector2(10f, 10f), new Vector2(50f, 50f))), new List<SessionPlayerGhostData> { Ghost("Rex", 4) });
        TestScene.Run(6f);
        Assert.Single(Ghosts());
        Assert.False(LevelController.Instance.player.GetComponent<PlayerController>().isPlayerDisabled());
    }

    // The match is lost only to a strictly higher score; the loss skips the victory panel.
    [Fact]
    public void MatchIsLostOnlyToAHigherScore()
    {
        Join();
        TestScene.Run(4f);
        GameObject player = LevelController.Instance.player;
        GameObject rex = Ghosts()[0];
        Kill(player, rex);
        TestScene.Run(3.1f);
        Kill(player, rex);
        TestScene.Run(3.1f);
        VersusModeController.Instance.endMatch();
        LiveEventResultsScreen results = LevelController.Instance.liveEventResultsScreen;
        Assert.False(results.victoryPanel.activeSelf);
        Assert.True(results.resultsPanel.activeSelf);
        Assert.Equal(0, GameData.Instance.getPlayerRankPoints());
    }

    // The debug spawn (no ghost data) gives a ghost named GHOST with no skills at the player.
    [Fact]
    public void TheDebugSpawnGivesAGhostWithoutData()
    {
        Join();
        TestScene.Run(4f);
        GhostController.Instance.spawnGhost();
        TestScene.Run(0.5f);
        GameObject ghost = Ghosts()[2];
        Assert.Equal("GHOST", ghost.GetComponent<PlayerController>().playerNameText.text);
        Assert.Empty(ghost.GetComponent<GhostHandler>().getActivableSkillSlots());
        Assert.True(ghost.activeSelf);
    }

    // Five configured names are the config's own list for a new name too; the names left after the
    // exclusions decide (none left: the tick count).
    [Fact]
    public void ChangeNameUsesTheConfiguredNamesThatAreLeft()
    {
        GhostProfileConfig config = ScriptableObject.CreateInstance<GhostProfileConfig>();
        string[] names = { "A", "B", "C", "D", "E" };
        config.playersNames = names.Select(n => new PlayerRecord { Name = n }).ToList();
        Assert.Equal("E", config.ChangeName(new[] { "A", "B", "C", "D" }));
        Assert.Contains(config.ChangeName(new string[0]), names);
        Assert.DoesNotContain(config.ChangeName(names), names);
        // Fewer names: the game's opponent names, of which each call gets the whole list.
        config.playersNames.RemoveAt(0);
        string other = config.ChangeName(new[] { "Nova" });
        Assert.Contains(other, GameData.Instance.getPlayerNames());
        Assert.NotEqual("Nova", other);
        Assert.Contains("Nova", GameData.Instance.getPlayerNames());
    }

    static LiveEventsInGameHelper LiveEventsHelper()
    {
        return GameObject.FindGameObjectWithTag("LiveEventsHelper").GetComponent<LiveEventsInGameHelper>();
    }
}
