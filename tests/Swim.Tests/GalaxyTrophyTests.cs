using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The galaxy map and the trophy room as the main menu holds them (GalaxyMenu, from Program.CreateMainMenuScene),
// cheat reporting and the developer trophy overview, with the player's save in a temp folder. The shipped campaign:
// chapter 1 = missions 1-3, chapter 2 = missions 4-11, generated chapters of 8 from mission 12 (12 stars each).
public class GalaxyTrophyTests : GameDataTest
{
    // A returning player who completed missions 1..completedMissions.
    void Save(int completedMissions)
    {
        Directory.CreateDirectory(SaveFolder);
        File.WriteAllText(Path.Combine(SaveFolder, "playerdata.json"), JsonUtility.ToJson(new PlayerData { highestCompletedLevel = completedMissions - 1 }));
    }

    // The start: the first scene, then the main menu, as Program.Run loads them.
    static void OpenMenu()
    {
        // The first scene's LiveEventsController asks for tournaments, which this build lacks: logged, as in the game.
        EngineHost.RethrowExceptions = false;
        EngineHost.RegisterScene("MainMenu", Program.CreateMainMenuScene);
        EngineHost.RegisterScene("Game", GameScene.Create);
        Program.CreateFirstScene();
        EngineHost.Step(0f);
        TransitionManager.Instance.transitionTo("MainMenu");
        TestScene.Run(0.1f);
    }

    static void Tap(string button)
    {
        GameObject.Find(button).GetComponent<Button>().onClick.Invoke();
        TestScene.Run(0.1f);
    }

    static GalaxyMapPanel OpenMap()
    {
        Tap("GalaxyMapButton");
        return Object.FindObjectOfType<GalaxyMapPanel>();
    }

    static TrophyTileHandler Tile(string trophyId)
    {
        return Object.FindObjectsOfType<TrophyTileContainer>().First(c => c.Trophy.Id == trophyId).GetTrophyTile();
    }

    static PlayerData Saved()
    {
        return (PlayerData)typeof(GameData).GetField("_data", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(GameData.Instance);
    }

    // A player on mission 5 opens the map at chapter 2 with the ship on planet 5; a tap on a later planet shows
    // which one to play; chapter 3 shows the stars it needs; planet 5's details start mission 5 in the "Game" scene.
    [Fact]
    public void MapOpensAtTheCurrentChapterAndThePlanetsPlayButtonStartsItsMission()
    {
        Save(4);
        OpenMenu();
        GalaxyMapPanel map = OpenMap();
        Assert.Equal("CHAPTER 2", map.ChapterHeaderText.text);
        Assert.Equal(GameObject.Find("Planet2").transform.position, map.GalaxySpaceship.transform.position);
        Assert.True(map.GalaxySpaceship.gameObject.activeSelf);

        Tap("Planet3");
        Assert.True(map.NextPlanetToPlayHint.gameObject.activeSelf);
        Assert.Equal("PLAY_MISSION 5", map.NextPlanetToPlayHint.HintText.text);
        Assert.False(map.PlanetDetailsPopup.gameObject.activeSelf);

        Tap("NextChapterButton");
        Assert.Equal("CHAPTER 3", map.ChapterHeaderText.text);
        LockedChapterInfo locked = map.ChaptersScrollView.LockedChapterInfo;
        Assert.True(locked.gameObject.activeSelf);
        Assert.Equal("0/12", locked.LockedNeededStarsText.text);
        Assert.False(map.GalaxySpaceship.gameObject.activeSelf);   // planet 5 is not on this page
        Tap("NextChapterButton");                                  // chapter 4 is not shown yet
        Assert.Equal("CHAPTER 3", map.ChapterHeaderText.text);

        Tap("PreviousChapterButton");
        Tap("Planet2");
        PlanetDetailsPopup popup = map.PlanetDetailsPopup;
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal("MISSION 5", popup.MissionNumberText.text);
        Assert.False(popup.BossWrapper.activeSelf);

        Tap("PlayButton");
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.Equal(4, GameData.Instance.getSessionLevel());
        Assert.Same(GameData.Instance.getCampaign().Chapters[1].Missions[1], GameData.Instance.GetCurrentMission());
        Assert.NotNull(LevelController.Instance);
    }

    // A boss planet's details name the boss and preview its enemy; the planet's stars show the saved ones.
    [Fact]
    public void BossPlanetDetailsShowTheBossAndTheSavedStars()
    {
        Save(3);
        OpenMenu();
        Saved().obtainedMissionStars.Add(new PlayerData.IntEntry { key = 2, value = 0 });
        GalaxyMapPanel map = OpenMap();
        Tap("PreviousChapterButton");
        Tap("Planet3");
        PlanetDetailsPopup popup = map.PlanetDetailsPopup;
        Assert.True(popup.BossWrapper.activeSelf);
        Assert.Equal(GameData.Instance.getCampaign().GetBossName(3, true), popup.BossNameText.text);
        Assert.True(GameObject.Find("ENEMY_NONE").activeSelf);
        // The boss mission's one star (its data: health left) is the saved one.
        Assert.True(popup.Stars[0].CompletedStar.activeSelf);
        Assert.Equal("STAR_CONDITION_HEALTH", popup.Stars[0].StarConditionText.text);
        Assert.False(popup.Stars[1].gameObject.activeSelf);
    }

    // A new player's map shows the ship on planet 1.
    [Fact]
    public void NewPlayersShipSitsOnPlanet1()
    {
        OpenMenu();
        GalaxyMapPanel map = OpenMap();
        Assert.True(map.GalaxySpaceship.gameObject.activeSelf);
        Assert.Equal(GameObject.Find("Planet1").transform.position, map.GalaxySpaceship.transform.position);
    }

    // The map opens at a mission replayed this session (here mission 2, failed) and, once a mission is completed
    // for the first time, at the player's current mission.
    [Fact]
    public void MapOpensAtAReplayedMissionUntilANewOneIsCompleted()
    {
        Save(4);
        OpenMenu();
        GameData.Instance.setSessionDataForLevel(1, null);
        GameData.Instance.sessionStarted();
        Assert.Equal("CHAPTER 1", OpenMap().ChapterHeaderText.text);

        Object.Destroy(GameObject.Find("GalaxyMenuCanvas"));
        GameData.Instance.setSessionDataForLevel(4, null);
        GameData.Instance.sessionStarted();
        GameData.Instance.setLevelAsCompleted(4);
        GalaxyMenu.Create();
        TestScene.Run(0.1f);
        Assert.Equal("CHAPTER 2", OpenMap().ChapterHeaderText.text);
        Assert.Equal(6, GameData.Instance.getCampaign().GetPlayerCurrentMissionNumber());
    }

    // With a last authored chapter of 3 missions (8 + 3 = 11), generated chapter 4 starts at mission 20, as
    // GetMissionChapterNumber counts it (the old line gave 25).
    [Fact]
    public void GeneratedChaptersStartAfterTheAuthoredMissions()
    {
        string mission = "\"Config/Galaxy/Missions/MissionJungle\"";
        string json = "{\"Chapters\": [{\"Missions\": [" + string.Join(",", Enumerable.Repeat(mission, 8)) + "]}, {\"Missions\": [" + string.Join(",", Enumerable.Repeat(mission, 3)) + "]}]}";
        GalaxyCampaign campaign = JsonUtility.FromJson<GalaxyCampaign>(json);

        Assert.Equal(12, campaign.GetChapterFirstPlanetNumber(3));
        Assert.Equal(20, campaign.GetChapterFirstPlanetNumber(4));
        Assert.Equal(4, campaign.GetMissionChapterNumber(20));
        Assert.Equal(3, campaign.GetMissionChapterNumber(19));
    }

    // A new player's 100th kill completes the bronze kill trophy; its tile offers the claim, the claim credits
    // the bronze tier's cards at once and shows them, Continue closes the panel, and the claim is saved.
    [Fact]
    public void CompletedTrophysRewardIsClaimedFromItsTile()
    {
        OpenMenu();
        TrophiesManager.AddListTrophyProgress(GameData.Instance.getTrophies().KillEnemiesTrophies, 100, null, true);
        Tap("TrophyRoomButton");
        TrophyTileHandler tile = Tile("TROPHY_KILL_ENEMIES_1");
        Assert.Equal("100/100", tile.ProgressText.text);
        Assert.True(tile.ClaimButton.gameObject.activeSelf);
        Assert.False(Tile("TROPHY_KILL_ENEMIES_2").ClaimButton.gameObject.activeSelf);

        tile.ClaimButton.onClick.Invoke();
        CardsGivingPanelHandler panel = tile.TrophyRoomPanelHandler.CardsGivingPanel;
        Assert.True(panel.gameObject.activeSelf);
        Assert.Equal(5, GameData.Instance.getTokenCount("GEAR_GRENADE"));
        Assert.Equal("BRONZE_TIER_REWARD", panel.RewardInformation.text);
        Assert.False(tile.ClaimButton.gameObject.activeSelf);
        Assert.True(tile.ClaimedObject.activeSelf);
        TestScene.Run(4f);                  // the card appears, then Continue 1 s after it
        Assert.True(panel.ContinueButton.activeSelf);

        Tap("ContinueButton");
        Assert.False(panel.gameObject.activeSelf);
        string saved = File.ReadAllText(Path.Combine(SaveFolder, "playerdata.json"));
        PlayerData record = JsonUtility.FromJson<PlayerData>(saved);
        Assert.True(record.trophies.KillEnemiesTrophies[0].Claimed);
        Assert.Equal(5, record.skillTokens.Find(t => t.key == "GEAR_GRENADE").value);
    }

    // A trophy not completed, or already claimed, gives nothing; the gold tier gives both its rewards.
    [Fact]
    public void OnlyACompletedUnclaimedTrophyGivesItsTiersRewardsOnce()
    {
        OpenMenu();
        Tap("TrophyRoomButton");
        TrophyRoomPanelHandler room = Object.FindObjectOfType<TrophyRoomPanelHandler>();
        TrophiesCollection trophies = GameData.Instance.getTrophies();
        room.ClaimTrophy(trophies.FinishEveryLiveEvent);
        Assert.Equal(0, GameData.Instance.getTokenCount("GEAR_AIR_STRIKE"));
        Assert.False(room.CardsGivingPanel.gameObject.activeSelf);

        TrophiesManager.SetTrophyProgressToCompleted(trophies.FinishEveryLiveEvent);
        room.ClaimTrophy(trophies.FinishEveryLiveEvent);
        room.ClaimTrophy(trophies.FinishEveryLiveEvent);
        Assert.Equal(10, GameData.Instance.getTokenCount("GEAR_AIR_STRIKE"));
        Assert.Equal(5, GameData.Instance.getTokenCount("GEAR_HOMING_MISSILES"));
        Assert.Equal(0, GameData.Instance.getTokenCount("GEAR_GRENADE"));
    }

    // Each detector's alert flags the player (saved at once) and reports the check to SWRVE as cheater.action.
    [Theory]
    [InlineData("SpeedHackDetected", "speedChanger")]
    [InlineData("TimeHackDetected", "timeChanger")]
    [InlineData("ObscuredHackDetected", "illegalCurrency")]
    public void DetectorsAlertFlagsThePlayerAndReportsTheCheat(string handler, string type)
    {
        OpenMenu();
        // The anti-cheat detector's detection event, pointed at the alert as the scene sets it.
        HackAlert alert = new GameObject("HackAlert").AddComponent<HackAlert>();
        UnityEvent detected = new UnityEvent();
        detected.AddListener((UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), alert, handler));
        detected.Invoke();

        Assert.Equal("event cheater.action {type=" + type + "}", SWRVE.SentItems.Last());
        Assert.True(JsonUtility.FromJson<PlayerData>(File.ReadAllText(Path.Combine(SaveFolder, "playerdata.json"))).isCheatingPlayer);
    }

    // The developer overview on the trophy room draws a row for every shipped trophy with the player's progress
    // (the engine calls its OnGUI each frame); its labels are read from the last frame.
    [Fact]
    public void DeveloperOverviewDrawsEveryTrophysProgress()
    {
        OpenMenu();
        TrophiesManager.AddListTrophyProgress(GameData.Instance.getTrophies().KillBossesTrophies, 3, null, false);
        Tap("TrophyRoomButton");
        EngineHost.RethrowExceptions = true;
        EngineHost.Step(0.05f);

        Assert.Equal(12, GameData.Instance.getTrophies().TrophiesDictionary.Count);
        Assert.Equal(24, EngineHost.GUILabels.Count);
        string id = GameData.Instance.getTrophies().KillBossesTrophies[0].Id;
        int row = EngineHost.GUILabels.ToList().FindIndex(label => label.Contains(" " + id.Remove(0, 7) + " "));
        Assert.StartsWith("3/" + GameData.Instance.getTrophies().KillBossesTrophies[0].TargetValueProgress, EngineHost.GUILabels[row + 1]);
    }
}
