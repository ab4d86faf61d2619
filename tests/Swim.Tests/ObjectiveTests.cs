using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Objectives as a level's MissionController sees them, and the rules they rest on.
public class ObjectiveTests : GameDataTest
{
    GameObject player;
    MissionController missions;
    Mission mission;

    // The level: GameData, a LevelController holding the player (with its objective arrow), the
    // MissionController with the mission GameData would hand it, and the objective popup.
    void Level()
    {
        new GameObject("GameCore").AddComponent<GameData>();
        player = new GameObject("player");
        player.AddComponent<PlayerHealthHandler>().setHealth(100f);
        player.AddComponent<IngameTextHandler>().textBase = new GameObject("playerText").AddComponent<Text>();
        var indicator = new GameObject("indicator");
        indicator.SetActive(false);
        var arrow = indicator.AddComponent<ObjectiveArrow>();
        arrow.objectiveArrow = new GameObject("arrow").AddComponent<RectTransform>();
        arrow.objectiveArrow.gameObject.AddComponent<Image>();
        indicator.SetActive(true);
        player.AddComponent<PlayerController>().objectiveIndicator = arrow;

        var level = new GameObject("level");
        level.SetActive(false);
        var controller = level.AddComponent<LevelController>();
        controller.player = player;
        controller.enabled = false;
        level.SetActive(true);
        player.SetActive(true);

        mission = new GameObject("mission").AddComponent<Mission>();
        missions = new GameObject("missions").AddComponent<MissionController>();
        missions.enabled = false;
        TestScene.Set(missions, "_mission", mission);

        var popup = new GameObject("popup") { tag = "ObjectivePopup" }.AddComponent<ObjectivePopup>();
        popup.textHead = new GameObject("head").AddComponent<Text>();
        popup.objectiveName = new GameObject("name").AddComponent<Text>();
    }

    ObjectiveBaseKillCount KillObjective(int kills)
    {
        var kill = new GameObject("kill").AddComponent<ObjectiveBaseKillCount>();
        kill.killCount = kills;
        mission.Objectives.Add(new Objective { Handler = kill });
        return kill;
    }

    [Fact]
    public void MandatoryObjectivesCompleteInTurnAndEndTheLevel()
    {
        Level();
        var first = KillObjective(1);
        var second = KillObjective(2);
        first.SetActive();
        TestScene.Run(0.1f);

        GameData.Instance.recordKill(EnemyIds.ENEMY_NONE, null);
        TestScene.Run(0.1f);
        Assert.True(first.IsFinished());
        Assert.True(second.IsActive());
        Assert.False(missions.AreAllMandatoryObjectivesCompleted());
        Assert.False(player.GetComponent<PlayerController>().isPlayerDisabled());

        GameData.Instance.recordKill(EnemyIds.ENEMY_NONE, null);
        TestScene.Run(0.1f);
        Assert.True(missions.AreAllMandatoryObjectivesCompleted());
        Assert.True(player.GetComponent<PlayerController>().isPlayerDisabled());
    }

    [Fact]
    public void OptionalObjectivesAreIndexedAmongTheOptionalOnes()
    {
        Level();
        KillObjective(1);
        var optional = KillObjective(1);
        mission.Objectives[1].IsOptional = true;
        Assert.Equal(new IObjectiveHandler[] { optional }, missions.getOptionalObjectives());
        Assert.Equal(0, missions.getOptionalObjectiveIndex(optional.gameObject));
        Assert.Equal(-1, missions.getOptionalObjectiveIndex(player));
    }

    [Fact]
    public void CircleLatchesUntilItCanBeDeactivated()
    {
        Level();
        var circle = new GameObject("circle").AddComponent<ObjectiveCircle>();
        circle.Radius = 3f;
        circle.canBeDeactivated = false;
        player.transform.position = new Vector3(1f, 0f, 1f);
        Assert.True(circle.isActivated());
        Assert.Same(player, circle.GetPlayer());
        player.transform.position = new Vector3(10f, 0f, 0f);
        Assert.True(circle.isActivated());
        circle.ChangeToCanBeDeactivate();
        Assert.False(circle.isActivated());
        player.transform.position = Vector3.zero;
        circle.Shrink();
        Assert.False(circle.isActivated());
    }

    ObjectiveDestroyPoisonousFactory Factory()
    {
        var go = new GameObject("factory");
        go.SetActive(false);
        var factory = go.AddComponent<ObjectiveDestroyPoisonousFactory>();
        go.AddComponent<EnemySpawner>();
        go.AddComponent<IngameTextHandler>().textBase = new GameObject("text").AddComponent<Text>();
        factory.timerProgressFill = new GameObject("fill").AddComponent<Image>();
        factory.progressBase = new GameObject("base").AddComponent<Image>();
        var circle = new GameObject("circle").AddComponent<ObjectiveCircle>();
        circle.Radius = 3f;
        circle.transform.SetParent(go.transform);
        go.SetActive(true);
        factory.SetActive();
        return factory;
    }

    // S25: the spawner stops once the player leaves the circle; S26: outside the circle the
    // tutorial's "enter the circle" text is shown.
    [Fact]
    public void FactorySpawnsOnlyWhileThePlayerPlants()
    {
        Level();
        var factory = Factory();
        var spawner = factory.GetComponent<EnemySpawner>();
        TestScene.Run(0.2f);
        Assert.True(spawner.isActive());

        player.transform.position = new Vector3(20f, 0f, 0f);
        TestScene.Run(0.2f);
        Assert.False(spawner.isActive());
        Assert.Equal(Localizer.text("OBJECTIVE_ENTER_CIRCLE"), factory.GetComponent<IngameTextHandler>().textBase.text);
    }
}
