using UnityEngine;
using UnityEngine.UI;
using Xunit;

// A mission session in the start's "Game" scene, reached as the game reaches it (GameData.startFirstLevel
// through TransitionManager), with the player's data in a temp folder.
public class SessionTests : GameDataTest
{
    public SessionTests()
    {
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
    // also after a device pause, which keeps the panel open when the device resumes; the planet's enemies come and the
    // player shoots them with the attack button, standing in the area until the mission completes: the results show
    // success and grant the coins the kills dropped and the player picked up, and the progress is saved. The results
    // screen plays the mission again, with its capture area from the start and the enemies coming, and, after that one fails (no way on to the next), leads back to the menu.
    [Fact]
    public void MissionStartsPausesResumesAndEndsInSuccessWithProgressAndPickupsSaved()
    {
        Random.InitState(1);
        GameData.Instance.startFirstLevel();
        TestScene.SkipIntro();
        GameObject player = LevelController.Instance.player;
        Assert.True(player.activeSelf);
        Assert.Contains(player, LevelController.Instance.getPlayers());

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
        TestScene.Fight(25f, ((Component)capture).transform.position, true);

        Assert.True(Results().gameObject.activeSelf);
        Assert.True(Results().successPanel.activeSelf);
        Assert.True(GameData.Instance.getSessionKillCount() > 0);
        int coins = GameData.Instance.getSessionCollected(GameCurrency.COINS);
        Assert.True(coins > 0);
        Assert.Equal(coins.ToString(), Results().coinsText.text);

        Tap("Repeat");
        TestScene.Run(4f);
        Assert.False(Results().gameObject.activeSelf);
        Assert.Equal(0, GameData.Instance.getSessionLevel());
        capture = GameData.Instance.GetCurrentMission().Objectives[0].Handler;
        Assert.InRange(capture.GetProgress(), 0.01f, 0.5f);
        Assert.NotEmpty(Object.FindObjectsOfType<AIHandler>());
        ConsoleCommandManager.RunConsoleCommand("debugendgame false");
        TestScene.Run(6f);
        Assert.Null(GameObject.Find("Continue"));
        Tap("BackToMenu");
        TestScene.Run(2f);
        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

        GameData saved = Reloaded();
        Assert.Equal(0, saved.getHighestCompletedLevel());
        Assert.Equal(coins, saved.getCoins());
    }

    // The HUD's three skill buttons deploy the player's gear: the grenade is thrown at the nearest enemy (one that has
    // come to the player) and kills it,
    // the freezing grenade and the minefield come out too; each tap starts its button's cooldown.
    [Fact]
    public void SkillButtonsDeployTheirGearWhichHurtsEnemies()
    {
        GameData.Instance.startFirstLevel();
        TestScene.SkipIntro();
        GameObject player = LevelController.Instance.player;
        for (int i = 0; i < 200 && LevelInfo.Instance.findClosestPriorityAdjusted(player.transform.position, false, HealthType.TYPE_HOSTILE, 1.5f) == null; i++) EngineHost.Step(0.05f);

        for (int i = 0; i < 3; i++) GameObject.Find("SkillButton" + i).GetComponent<Button>().onClick.Invoke();
        TestScene.Run(2f);

        Assert.Equal(1, GameData.Instance.getSessionKillCount());
        Assert.All(Object.FindObjectsOfType<SkillSlot>(), slot => Assert.True(slot.isInCooldown()));
        Assert.True(Object.FindObjectOfType<ProximityExploder>().gameObject.activeSelf);
    }

    // A kill's coin lies where the spider died; one lying between the player and the spider he shoots, out of his
    // reach, does not stop the shot: a pickup is no wall. Picked up, a coin goes back to its pool, and the next kill's
    // coin (a copy picked up before) lies where that spider died, out of the player's reach.
    [Fact]
    public void ShotsPassACoinLyingBeforeTheirTarget()
    {
        Random.InitState(1);
        GameData.Instance.startFirstLevel();
        TestScene.SkipIntro();
        Vector3 spot = LevelController.Instance.player.transform.position;
        for (int i = 0; i < 400 && CollectibleHandler.getCollectibles().Count == 0; i++) TestScene.Fight(0.05f, spot);
        CollectibleHandler coin = CollectibleHandler.getCollectibles()[0];
        GameObject spider = null;
        for (int i = 0; i < 400 && spider == null; i++)
        {
            EngineHost.Step(0.05f);
            spider = LevelInfo.Instance.findClosestPriorityAdjusted(spot, false, HealthType.TYPE_HOSTILE, 8f);
            if (spider != null && Vector3.Distance(spider.transform.position, spot) < 6f) spider = null;
        }
        coin.transform.position = spider.transform.position + (spot - spider.transform.position).normalized * 1.5f;
        HealthHandler health = spider.GetComponent<HealthHandler>();
        float before = health.getHealth();
        Tap("AttackButton");
        TestScene.Run(0.5f);
        Assert.True(health.getHealth() < before);
        Assert.True(coin.gameObject.activeSelf);

        TestScene.Fight(3f, spot, true);
        System.Func<bool> lying = () => CollectibleHandler.getCollectibles().Exists(c => Vector3.Distance(c.transform.position, LevelController.Instance.player.transform.position) > 4f);
        for (int i = 0; i < 400 && !lying(); i++) TestScene.Fight(0.05f, LevelController.Instance.player.transform.position);
        TestScene.Run(1.5f);
        Assert.True(lying());
    }

    // Mission 3 of the campaign is a boss mission: the planet's Play brings (after its cutscene) the Rhino with the campaign's boss fight,
    // which attacks; the player's fire kills it, and that wins the mission.
    [Fact]
    public void BossMissionIsWonByKillingTheRhino()
    {
        GameData.Instance.setSessionDataForLevel(2, null);
        TransitionManager.Instance.transitionTo("Game");
        TestScene.Run(2f);
        Tap("SkipButton");                                          // the mission's cutscene
        BossBehaviour boss = Object.FindObjectOfType<BossBehaviour>();
        Assert.NotEmpty(boss.BossFightConfig.ActionContainers);
        float distance = Vector3.Distance(boss.transform.position, LevelController.Instance.player.transform.position);

        TestScene.Fight(40f, Vector3.zero);
        Assert.True(boss.GetComponent<HealthHandler>().isDead());
        Assert.True(Vector3.Distance(boss.transform.position, LevelController.Instance.player.transform.position) < distance);
        Assert.True(Results().successPanel.activeSelf);
    }

    // Walked at mission 3's Rhino, the player stops at its face, where the Rhino's charge and breath hurt it until it dies:
    // the mission is lost.
    [Fact]
    public void BossMissionIsLostByWalkingAtTheRhino()
    {
        Random.InitState(1);
        GameData.Instance.setSessionDataForLevel(2, null);
        TransitionManager.Instance.transitionTo("Game");
        TestScene.Run(2f);
        Tap("SkipButton");
        Transform boss = Object.FindObjectOfType<BossBehaviour>().transform;
        Transform player = LevelController.Instance.player.transform;
        HealthHandler health = player.GetComponent<HealthHandler>();
        for (int i = 0; i < 3000 && !health.isDead(); i++)
        {
            TestScene.Drag(boss.position - player.position);
            EngineHost.Step(0.05f);
            if (i == 100) Assert.InRange(Vector3.Distance(boss.position, player.position), 2f, 2.1f);   // at the 2×2×3 body's face, not in it
        }
        TestScene.Run(3f);
        Assert.True(health.isDead());
        Assert.True(Results().failurePanel.activeSelf);
    }

    // The player's death fails the mission: no progress, but what was picked up is still granted.
    [Fact]
    public void PlayersDeathFailsTheMission()
    {
        GameData.Instance.startFirstLevel();
        TestScene.SkipIntro();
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
        TestScene.SkipIntro();
        ConsoleCommandManager.RunConsoleCommand(command);
        TestScene.Run(6f);

        Assert.Equal(success, Results().successPanel.activeSelf);
        Assert.Equal(success ? 0 : -1, GameData.Instance.getHighestCompletedLevel());
    }

    // An empty star condition slot of the mission is reported "n/a" and the mission's end is still recorded.
    [Fact]
    public void EmptyStarConditionSlotDoesNotStopTheMissionsEnd()
    {
        GameData.Instance.startFirstLevel();
        TestScene.SkipIntro();
        GameData.Instance.GetCurrentMission().starConditionsList = new System.Collections.Generic.List<StarCondition> { null };
        ConsoleCommandManager.RunConsoleCommand("debugcompletemissions");
        TestScene.Run(6f);

        Assert.Equal(0, GameData.Instance.getHighestCompletedLevel());
    }
}
