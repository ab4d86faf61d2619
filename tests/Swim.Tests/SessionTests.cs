using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J1: a mission session in the start's "Game" scene, reached as the game reaches it (GameData.startFirstLevel
// through TransitionManager), with the player's data in a temp folder.
public class SessionTests : GameDataTest
{
    public SessionTests()
    {
        // The first scene's LiveEventsController asks for tournaments, which this build lacks: logged, as in the game.
        EngineHost.RethrowExceptions = false;
        EngineHost.RegisterScene("Game", GameScene.Create);
        Program.CreateFirstScene();
        EngineHost.Step(0f);
    }

    static ResultsScreenHandler Results()
    {
        return LevelController.Instance.resultsScreen;
    }

    static GameData Reloaded()
    {
        EngineHost.Reset();
        return new GameObject("GameCore").AddComponent<GameData>();
    }

    static void Tap(string button)
    {
        GameObject.Find(button).GetComponent<Button>().onClick.Invoke();
    }

    // The beacon brings the player in; the HUD's pause button stops the capture and the panel's resume button goes on,
    // also after a device pause, which keeps the panel open when the device resumes; standing in the area completes
    // the mission: the results show success and grant what was picked up, and the progress is saved. The results
    // screen plays the mission again and, after that one fails (no way on to the next), leads back to the menu.
    [Fact]
    public void MissionStartsPausesResumesAndEndsInSuccessWithProgressAndPickupsSaved()
    {
        GameData.Instance.startFirstLevel();
        TestScene.Run(2f);
        GameObject player = LevelController.Instance.player;
        Assert.True(player.activeSelf);
        Assert.Contains(player, LevelController.Instance.getPlayers());
        GameData.Instance.recordCollectible(GameCurrency.COINS, 30, CoinsSources.SOURCE_ENEMY);

        IObjectiveHandler capture = GameData.Instance.GetCurrentMission().Objectives[0].Handler;
        float progress = capture.GetProgress();
        Assert.True(progress > 0f);
        Tap("PauseButton");
        TestScene.Run(10f);
        Assert.Equal(progress, capture.GetProgress());
        Tap("ResumeButton");
        EngineHost.SendApplicationPause(true);
        EngineHost.SendApplicationPause(false);
        TestScene.Run(1f);
        Assert.Equal(progress, capture.GetProgress());
        Tap("ResumeButton");
        Assert.False(LevelController.Instance.pauseScreen.pausePanel.activeSelf);
        TestScene.Run(16f);

        Assert.True(Results().gameObject.activeSelf);
        Assert.True(Results().successPanel.activeSelf);
        Assert.Equal("30", Results().coinsText.text);

        Tap("Repeat");
        TestScene.Run(2f);
        Assert.False(Results().gameObject.activeSelf);
        Assert.Equal(0, GameData.Instance.getSessionLevel());
        ConsoleCommandManager.RunConsoleCommand("debugendgame false");
        TestScene.Run(6f);
        Assert.Null(GameObject.Find("Continue"));
        Tap("BackToMenu");
        TestScene.Run(2f);
        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

        GameData saved = Reloaded();
        Assert.Equal(0, saved.getHighestCompletedLevel());
        Assert.Equal(30, saved.getCoins());
    }

    // The player's death fails the mission: no progress, but what was picked up is still granted.
    [Fact]
    public void PlayersDeathFailsTheMission()
    {
        GameData.Instance.startFirstLevel();
        TestScene.Run(2f);
        GameData.Instance.recordCollectible(GameCurrency.GEMS, 2, CoinsSources.SOURCE_BONUS_OBJECTIVE);
        HealthHandler health = LevelController.Instance.player.GetComponent<HealthHandler>();
        health.getHit(Vector3.zero, health.getMaxHealth(), DamageType.TYPE_NORMAL, null);
        TestScene.Run(3f);

        Assert.True(Results().failurePanel.activeSelf);
        Assert.Equal(1, GameData.Instance.GetFailureCountInCurrentMission());
        GameData saved = Reloaded();
        Assert.Equal(-1, saved.getHighestCompletedLevel());
        Assert.Equal(2, saved.getGems());
    }

    // The console's debug commands end a running mission: debugcompletemissions completes its objectives,
    // "debugendgame false" kills the player.
    [Theory]
    [InlineData("debugcompletemissions", true)]
    [InlineData("debugendgame true", true)]
    [InlineData("debugendgame false", false)]
    public void DebugCommandsEndARunningMission(string command, bool success)
    {
        GameData.Instance.startFirstLevel();
        TestScene.Run(2f);
        ConsoleCommandManager.RunConsoleCommand(command);
        TestScene.Run(6f);

        Assert.Equal(success, Results().successPanel.activeSelf);
        Assert.Equal(success ? 0 : -1, GameData.Instance.getHighestCompletedLevel());
    }

    // S22: an empty star condition slot of the mission is reported "n/a" and the mission's end is still recorded.
    [Fact]
    public void EmptyStarConditionSlotDoesNotStopTheMissionsEnd()
    {
        GameData.Instance.startFirstLevel();
        TestScene.Run(2f);
        GameData.Instance.GetCurrentMission().starConditionsList = new System.Collections.Generic.List<StarCondition> { null };
        ConsoleCommandManager.RunConsoleCommand("debugcompletemissions");
        TestScene.Run(6f);

        Assert.Equal(0, GameData.Instance.getHighestCompletedLevel());
    }
}
