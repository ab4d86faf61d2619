using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

// Campaign, cutscene and intro, level music, then the rules they rest on.
// The shipped campaign: chapter 1 = missions 1-3 (3 is a boss), chapter 2 = missions 4-11
// (11 is a boss), then generated chapters of 8 from mission 12.
public class CampaignTests : GameDataTest
{
    const string CampaignPath = "Config/Galaxy/GalaxyCampaign";

    // What the first scene holds: GameData with the campaign asset set, and the transition manager.
    static GameData MakeGameData()
    {
        GameData data = new GameObject("GameCore").AddComponent<GameData>();
        data.campaign = Resources.Load<GalaxyCampaign>(CampaignPath);
        new GameObject("TransitionManager").AddComponent<TransitionManager>();
        return data;
    }

    class MetStar : StarConditionScript
    {
        public bool met;
        public override bool getIsSuccess() { return met; }
        public override string getDescription() { return "met"; }
    }

    [Fact]
    public void MissionsAreNumberedAcrossChaptersWithBossesAndXeldar()
    {
        GalaxyCampaign campaign = MakeGameData().getCampaign();

        Assert.Equal(11, campaign.GetTotalDefinedMissions());
        Assert.Equal(new[] { 1, 1, 2, 2, 3, 3, 4 }, new[] { 1, 3, 4, 11, 12, 19, 20 }.Select(campaign.GetMissionChapterNumber).ToArray());
        Assert.Equal(new[] { false, true, false, true, false, true }, new[] { 2, 3, 4, 11, 18, 19 }.Select(campaign.IsBossFight).ToArray());
        Assert.Same(campaign.Chapters[0].BossFights[0], campaign.GetBossFightConfig(3));
        Assert.NotNull(campaign.GetBossFightConfig(19));
        Assert.Null(campaign.GetBossFightConfig(2));
        Assert.Equal(PlanetIds.PLANET_ICE, campaign.GetPlanetType(4));
        Assert.True(campaign.IsXeldarFightMission(3) && campaign.IsXeldarFightMission(11) && !campaign.IsXeldarFightMission(19));
    }

    [Fact]
    public void NextChapterUnlocksWithStarsFromTheSave()
    {
        // A player who finished every authored mission and holds 11 stars: chapter 3 needs 12.
        var save = new PlayerData { highestCompletedLevel = 10 };
        for (int i = 0; i < 11; i++) save.obtainedMissionStars.Add(new PlayerData.IntEntry { key = i / 3, value = i % 3 });
        Directory.CreateDirectory(SaveFolder);
        File.WriteAllText(Path.Combine(SaveFolder, "playerdata.json"), JsonUtility.ToJson(save));
        GameData data = MakeGameData();
        GalaxyCampaign campaign = data.getCampaign();

        Assert.Equal(12, campaign.GetAmountOfStarsToUnlockChapter(3));
        Assert.Equal(3, campaign.GetNextChapterToUnlockWithStars());
        Assert.Equal(11, campaign.GetPlayerCurrentMissionNumber());    // parked on the last mission

        // Mission 11 is played again and its star is met: the 12th star opens chapter 3.
        Mission mission = campaign.GetChapter(2).Missions[7];
        var star = new GameObject("star").AddComponent<MetStar>();
        star.met = true;
        mission.starConditionsList.Add(new StarCondition { starConditionScript = star });
        TestScene.Set(data, "_sessionLevel", 10);
        data.levelCompleted();
        mission.starConditionsList.Clear();

        Assert.Equal(12, data.getStarsCount());
        Assert.Equal(4, campaign.GetNextChapterToUnlockWithStars());
        Assert.Equal(12, campaign.GetPlayerCurrentMissionNumber());
        Assert.Contains("obtainedMissionStars", File.ReadAllText(Path.Combine(SaveFolder, "playerdata.json")));
    }

    [Fact]
    public void ChaptersPastTheAuthoredOnesAreGeneratedTheSameEachTime()
    {
        GameData data = MakeGameData();
        GalaxyCampaign campaign = data.getCampaign();

        Chapter chapter = campaign.GetChapter(3);
        Assert.Equal(8, chapter.Missions.Count);
        Assert.True(chapter.Missions[7].IsBossFight());
        Assert.False(chapter.Missions[0].IsBossFight());
        Assert.Equal(12, chapter.StarsNeededToUnlock);
        Assert.Equal(chapter.Missions, campaign.GetChapter(3).Missions);
        Assert.Equal(campaign.GetPlanetName(15), campaign.GetPlanetName(15));

        // The session of mission 19 plays chapter 3's boss on the generated planet.
        TestScene.Set(data, "_sessionLevel", 18);
        Assert.Same(chapter.Missions[7], data.GetCurrentMission());
        Assert.True(data.isBossLevel(18));
        Assert.Equal(3, data.getCurrentChapterNumber());
        Assert.Equal(campaign.GetPlanetType(19), data.getSessionPlanet());
    }

    // The cutscene scene: what CutsceneController's fields point at.
    static CutsceneController MakeCutscene(string[] paths, GameObject hud, GameObject beacon)
    {
        var go = new GameObject("Cutscene");
        go.SetActive(false);
        var cutscene = go.AddComponent<CutsceneController>();
        cutscene.cutscenesPath = paths;
        cutscene.objectsToHide = new[] { hud };
        cutscene.cutscenePanel = new GameObject("CutscenePanel");
        cutscene.cutscenePanel.SetActive(false);
        cutscene.topStripe = MakeStripe("Top");
        cutscene.bottomStripe = MakeStripe("Bottom");
        cutscene.playerBeacon = beacon;
        go.SetActive(true);
        return cutscene;
    }

    static GameObject MakeStripe(string name)
    {
        var stripe = new GameObject(name);
        stripe.AddComponent<RectTransform>();
        stripe.AddComponent<Image>();
        return stripe;
    }

    static void Tap(string button)
    {
        GameObject.Find(button).GetComponent<Button>().onClick.Invoke();
    }

    // The Game scene's cutscene plays on mission 3 while it is not completed: the HUD is hidden and the beacon held
    // back until its skip button gives the level back.
    [Fact]
    public void CutscenePlaysOnMission3AndItsSkipButtonGivesTheLevelBack()
    {
        PlayGame(2);
        CutsceneController cutscene = CutsceneController.Instance;
        Assert.True(cutscene.isCutScenPlaying());
        Assert.NotNull(GameObject.Find("Cutscene1(Clone)"));
        Assert.Null(GameObject.Find("HUD"));
        Assert.False(LevelController.Instance.playerBeacon.gameObject.activeSelf);
        Assert.True(cutscene.cutscenePanel.activeSelf && cutscene.topStripe.activeSelf);

        Tap("SkipButton");
        TestScene.Run(0.6f);
        Assert.False(cutscene.isCutScenPlaying());
        Assert.NotNull(GameObject.Find("HUD"));
        Assert.True(LevelController.Instance.playerBeacon.gameObject.activeSelf);
        Assert.False(cutscene.topStripe.activeSelf);
    }

    // A new player's first mission opens with the intro (once per launch); two taps of its skip button more than
    // half a second apart fade it out and start the first mission, without the intro.
    [Fact]
    public void IntroIsSkippedByTwoTapsMoreThanHalfASecondApartAndStartsTheFirstLevel()
    {
        PlayGame(0);
        IntroShipController intro = UnityEngine.Object.FindObjectOfType<IntroShipController>();
        Image fader = intro.Fader.GetComponent<Image>();
        Assert.Equal("INTRO_TEXT_1", intro.AllIntroTexts[0].GetComponent<Text>().text);

        Tap("SkipIntroButton");
        Assert.True(intro.skipIntroText.gameObject.activeSelf);
        TestScene.Run(0.4f);
        Tap("SkipIntroButton");             // 0.4 s later: not a skip
        TestScene.Run(0.2f);
        Assert.Equal(0f, fader.color.a);

        Tap("SkipIntroButton");             // 0.6 s after the first tap
        Assert.False(intro.skipIntroText.gameObject.activeSelf);
        TestScene.Run(1.5f);
        Assert.True(fader.color.a >= 1f);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<IntroShipController>());
        TestScene.Run(1f);
        Assert.Null(UnityEngine.Object.FindObjectOfType<IntroShipController>());
        Assert.NotNull(LevelController.Instance);
        Assert.Equal(0, GameData.Instance.getSessionLevel());
    }

    // The intro comes before the mission, with no level running under it, and ends by itself when the ship's fly-in
    // is over: its beacon, the fade and then the first mission, whose capture area runs.
    [Fact]
    public void IntroShowsAloneAndEndsByItselfIntoTheFirstMission()
    {
        PlayGame(0);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<IntroShipController>());
        Assert.Null(UnityEngine.Object.FindObjectOfType<LevelController>());

        TestScene.Run(16f);
        Assert.Null(UnityEngine.Object.FindObjectOfType<IntroShipController>());
        Assert.True(GameData.Instance.GetCurrentMission().Objectives[0].Handler.GetProgress() > 0f);
    }

    [Fact]
    public void CombatMusicFadesInWhileAnEnemyHasATargetAndOutAfter()
    {
        MakeGameData();                 // a new player's session: mission 1, on the jungle
        new GameObject("AudioManager").AddComponent<AudioManager>().AudioMixerRef = new AudioMixer();
        LevelInfo levelInfo = new GameObject("LevelInfo").AddComponent<LevelInfo>();
        GameObject enemy = MakeEnemy();
        levelInfo.register(enemy);

        var level = new GameObject("Level");
        level.SetActive(false);
        LevelController controller = level.AddComponent<LevelController>();
        controller.enabled = false;
        controller.player = new GameObject("Player");
        level.AddComponent<LevelMusic>();
        level.SetActive(true);
        controller.gameRunning = true;
        TestScene.Run(0.1f);
        AudioSource[] tracks = level.GetComponents<AudioSource>();
        AudioSource calm = tracks[0], combat = tracks[1];
        Assert.Equal("MUSIC_JUNGLE_CALM", calm.clip.name);
        Assert.True(calm.isPlaying && combat.isPlaying);
        Assert.Equal(0f, combat.volume);

        enemy.GetComponent<AttackHandler>().setTarget(controller.player);
        TestScene.Run(1.1f);
        Assert.True(combat.volume >= 1f);
        Assert.True(calm.volume >= 1f);

        enemy.GetComponent<AttackHandler>().setTarget(null);
        TestScene.Run(2f);
        Assert.InRange(combat.volume, 0.55f, 0.65f);   // fades out at 0.2 per second
    }

    // An enemy as the level registers it; its AI is switched off so only its target counts.
    static GameObject MakeEnemy()
    {
        var enemy = new GameObject("Enemy");
        enemy.SetActive(false);
        enemy.AddComponent<AIHandler>().enabled = false;
        HealthHandler health = enemy.AddComponent<HealthHandler>();
        health.type = HealthType.TYPE_HOSTILE;
        health.healthBase = 10;
        enemy.AddComponent<AttackHandler>();
        enemy.SetActive(true);
        return enemy;
    }

    [Fact]
    public void NoCutscenePathsOnLevel3PlaysNoCutscene()
    {
        GameData data = MakeGameData();
        TestScene.Set(data, "_sessionLevel", 2);
        var hud = new GameObject("Hud");
        CutsceneController cutscene = MakeCutscene(new string[0], hud, new GameObject("Beacon"));
        TestScene.Run(0.1f);
        Assert.False(cutscene.isCutScenPlaying());
        Assert.True(hud.activeSelf);
    }

    [Fact]
    public void CutsceneShowsOnlyUntilTheLevelIsCompleted()
    {
        GameData data = MakeGameData();
        data.tutorialDailyRewardsCompleted = true;
        TestScene.Set(data, "_sessionLevel", 2);
        Assert.True(data.shouldShowCutscene());
        data.setLevelAsCompleted(2);
        Assert.False(data.shouldShowCutscene());
    }

    // Mission 1's shipped stars, with no level running: only the time star (index 2) is met.
    [Fact]
    public void StarsAreCountedOncePerConditionAndOnlyWhenMet()
    {
        GameData data = MakeGameData();
        data.levelCompleted();
        data.levelCompleted();
        Assert.Equal(1, data.getStarsCount());
        Assert.False(data.isMissionStarObtained(0, 0));
        Assert.True(data.isMissionStarObtained(0, 2));
        Assert.False(data.isMissionStarObtained(1, 2));
    }

    [Fact]
    public void DifficultyComesFromTheMissionOrTheLiveEvent()
    {
        GameData data = MakeGameData();
        Assert.Equal(1f, data.getHealthDifficultyMultiplier());
        data.setHordeSession(new LiveEvent { difficultyHealthMultiplier = 2.5f, difficultyDamageMultiplier = 3f });
        Assert.Equal(2.5f, data.getHealthDifficultyMultiplier());
        Assert.Equal(3f, data.getDamageDifficultyMultiplier());
        Assert.Null(data.GetCurrentMission());
        Assert.False(data.isBossLevel(2));
        Assert.False(data.isMultiplayerMission(0));
    }
}
