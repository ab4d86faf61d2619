using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J14 versus (deathmatch) and J16 ghosts: the start's "Game" scene joined through LiveEventsController.playLiveEvent
// with the session's ghosts, as the event tile joins it; the map is Config/LiveEvents/VersusArena.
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

    static LiveEvent Versus(string map = "Config/LiveEvents/VersusArena")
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
    public void J14_CountdownMatchKillsRespawnAndResults()
    {
        Join();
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

    static LiveEventsInGameHelper LiveEventsHelper()
    {
        return GameObject.FindGameObjectWithTag("LiveEventsHelper").GetComponent<LiveEventsInGameHelper>();
    }
}
