using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The live events outside the modes, as the main menu holds them (LiveEventsMenu, from Program.CreateMainMenuScene)
// and the "Game" scene shows their results (GameScene.CreateLiveEventResults), over the social server's seed data
// (tournaments 1 horde, 2 versus, 4 coop, 5 boss fight running, 3 later) and remote config's LiveEvents.
public class LiveEventsTests : GameDataTest
{
    // The start: the first scene (SWIMManager checks in, LiveEventsController lists the tournaments), the main menu.
    static void OpenMenu()
    {
        // The events' maps (the modes' assets, named by remote config): the tiles preview their planets.
        HordeLevelConfig map = ScriptableObject.CreateInstance<HordeLevelConfig>();
        map.hordeTileEnviroPrefab = "LiveEvents/HordeEnvironment";
        map.hordeTileEnemiesPrefab = "LiveEvents/HordeEnemies";
        EngineHost.SetResource("Config/LiveEvents/HORDE/HordeMapConfig01", map);
        EngineHost.SetResource("Config/LiveEvents/VERSUS/VersusMapConfig01", ScriptableObject.CreateInstance<LiveEventLevelConfig>());
        EngineHost.SetResource("Config/LiveEvents/COOP/CoopMapConfig01", ScriptableObject.CreateInstance<CoopEventLevelConfig>());
        EngineHost.SetResource("Config/LiveEvents/BOSSFIGHT/BossFightEventMapConfig01", ScriptableObject.CreateInstance<LiveEventLevelConfig>());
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

    // J8: the panel lists the running events, one group tile each with its tab; the horde's first entry is free, so
    // its play button starts the horde session in the "Game" scene at once; the next entry costs the fee (slip #6).
    [Fact]
    public void J8_ThePanelListsTheEventsAndTheFirstHordeEntryIsFreeTheNextCostsItsFee()
    {
        OpenMenu();
        LiveEventsPanelHandler panel = OpenPanel();
        Assert.Equal(new[] { "HORDE", "VERSUS", "COOP", "BOSSFIGHT" }, LiveEventsController.Instance.getEvents(true).Select(e => e.eventType));
        Assert.Equal(4, panel.tileContainer.transform.childCount);
        LiveEventsHordeTileHandler horde = Tile<LiveEventsHordeTileHandler>("HORDE");
        Assert.Equal(0, Event("HORDE").entranceFeeCost);
        Assert.True(horde.PlayButton.GetComponent<Button>().interactable);

        horde.ClickPlay();
        TestScene.Run(1f);
        Assert.True(GameData.Instance.isHordeSession());
        Assert.Equal("Game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.NotNull(LevelController.Instance.liveEventResultsScreen);
        Assert.Equal(1, GameData.Instance.getLiveEventPlayedCount());
        Assert.Equal(20, Event("HORDE").entranceFeeCost);
        Assert.Equal(GameCurrency.GEMS, Event("HORDE").entranceFeeCurrency);
    }
}
