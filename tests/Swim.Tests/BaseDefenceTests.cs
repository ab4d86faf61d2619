using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Base-defence results and the player's XP, played through the start's first scene and base scene.
public class BaseDefenceTests : GameDataTest
{
    // A level-2 player with 150 XP towards level 3 wins a base defence in which enemies dropped 40
    // coins; the defence XP curve gives 100 at every level. The results appear on their own after 2 s.
    static BaseMissionResultsScreenHandler WinDefence()
    {
        GameData save = new GameObject("GameCore").AddComponent<GameData>();
        save.addXp(100 + 150);
        save.savePlayerData();
        EngineHost.Reset();

        EngineHost.RethrowExceptions = false;
        Program.CreateFirstScene();
        EngineHost.Step(0f);
        EngineHost.RethrowExceptions = true;
        BaseScene.Create();
        EngineHost.Step(0.05f);
        BaseBuildingConfig.Instance.DefenceXpRewardCurve = new AnimationCurve(new Keyframe(0, 100));
        GameData.Instance.sessionStarted();
        GameData.Instance.recordCollectible(GameCurrency.COINS, 40, CoinsSources.SOURCE_ENEMY);

        // The results screen as the scene holds it, hidden.
        GameObject screen = new GameObject("BaseMissionResults");
        screen.SetActive(false);
        screen.AddComponent<PlayMusic>();
        var results = screen.AddComponent<BaseMissionResultsScreenHandler>();
        results.parentCanvas = Object.FindObjectOfType<Canvas>();
        results.successScreen = new GameObject("SuccessScreen");
        results.victoryPanel = new GameObject("VictoryPanel");
        results.victoryPanel.AddComponent<CanvasGroup>();
        results.victoryPanel.AddComponent<Button>();
        new GameObject("VictoryParticles").AddComponent<ParticleSystem>().transform.SetParent(results.victoryPanel.transform);
        results.levelFillImage = UI<Image>("LevelFill");
        results.progressIndicator = UI<Image>("ProgressIndicator");
        results.playerXpText = UI<Text>("PlayerXp");
        results.currentLevelText = UI<Text>("CurrentLevel");
        results.nextLevelText = UI<Text>("NextLevel");
        results.ResourcesAmountText = UI<Text>("Crystals");
        results.CoinsAmountText = UI<Text>("Coins");

        results.ShowResults(true);
        TestScene.Run(2.1f);
        return results;
    }

    static T UI<T>(string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        return go.AddComponent<T>();
    }

    // The win grants 100 XP (curve) + 0 from enemies, which takes the player to level 3 with 50
    // over; 0 reward coins + 40 enemy coins; no crystals (no attack ran, so its reward is empty).
    // All of it is saved.
    [Fact]
    public void DefenceWin_GrantsXpAndCoinsAndSaves()
    {
        BaseMissionResultsScreenHandler results = WinDefence();

        Assert.True(results.successScreen.activeSelf);
        Assert.Equal("40", results.CoinsAmountText.text);
        Assert.Equal("0", results.ResourcesAmountText.text);
        EngineHost.Reset();
        GameData saved = new GameObject("GameCore").AddComponent<GameData>();
        Assert.Equal(3, saved.getPlayerLevel());
        Assert.Equal(50, saved.getPlayerXp());
        Assert.Equal(40, saved.getCoins());
        Assert.Equal(0, saved.getCrystals());
    }

    // The level bar counts the won XP up from the player's level and XP before the win,
    // not from level 0.
    [Fact]
    public void DefenceWin_LevelBarStartsFromThePlayersLevel()
    {
        BaseMissionResultsScreenHandler results = WinDefence();
        TestScene.Run(2f);

        Assert.Equal("3", results.currentLevelText.text);
        Assert.Equal("4", results.nextLevelText.text);
        Assert.Equal("50 / 300", results.playerXpText.text);
        Assert.Equal(50f / 300f, results.levelFillImage.fillAmount, 4);
    }

    // XP covering several levels reaches each (100 to level 2, 200 to 3), keeps the rest and tells
    // the level's listeners once; past the table every level takes as much as its last (1000).
    [Fact]
    public void Xp_RaisesTheSavedLevelThroughSeveralLevels()
    {
        GameData data = new GameObject("GameCore").AddComponent<GameData>();
        int changes = 0;
        data.PlayerLevelChanged += () => changes++;

        data.addXp(100 + 200 + 10);

        Assert.Equal(3, data.getPlayerLevel());
        Assert.Equal(10, data.getPlayerXp());
        Assert.Equal(1, changes);
        Assert.Equal(1000, data.GetExperienceToLevel(11));
        Assert.Equal(1000, data.GetExperienceToLevel(40));
        Assert.Equal(13, data.getPlayerLevelAfterAdd(1500, 11, 600));
        Assert.Equal(100, data.getPlayerRestXPAfterAdd(1500, 11, 600));
    }
}
