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

    // The beacon brings the player in; pausing stops the capture; standing in the area completes the mission:
    // the results show success and grant what was picked up, and the progress is saved.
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
        LevelController.Instance.pauseScreen.togglePause();
        TestScene.Run(10f);
        Assert.Equal(progress, capture.GetProgress());
        LevelController.Instance.pauseScreen.togglePause();
        TestScene.Run(10f + 6f);

        Assert.True(Results().gameObject.activeSelf);
        Assert.True(Results().successPanel.activeSelf);
        Assert.Equal("30", Results().coinsText.text);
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
