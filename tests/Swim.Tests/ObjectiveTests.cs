using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

// Objectives and their HUD: the shipped missions played in the start's Game scene; then rules of
// the objectives, on a level whose mission (mission 1 of the shipped campaign) holds the objects a test places.
public class ObjectiveTests : GameDataTest
{
    GameObject player;
    LevelController level;
    MissionController missions;
    Mission mission;
    ObjectiveArrow arrow;
    ObjectivePopup popup;

    // The level: GameData with the campaign and skills, the audio manager, a LevelController holding the
    // player (with its objective arrow) and the crystals counter, the objective popup; the mission is
    // the one GameData hands out.
    void Level()
    {
        GameData data = new GameObject("GameCore").AddComponent<GameData>();
        data.campaign = Resources.Load<GalaxyCampaign>("Config/Galaxy/GalaxyCampaign");
        data.skills = Resources.Load<PioneerSkills>("Config/Skills/PioneerSkills");
        new GameObject("AudioManager").AddComponent<AudioManager>().AudioMixerRef = new AudioMixer();

        player = new GameObject("player");
        player.AddComponent<PlayerHealthHandler>().setHealth(100f);
        player.AddComponent<IngameTextHandler>().textBase = new GameObject("playerText").AddComponent<Text>();
        var indicator = new GameObject("indicator");
        indicator.SetActive(false);
        indicator.transform.SetParent(player.transform);
        arrow = indicator.AddComponent<ObjectiveArrow>();
        indicator.AddComponent<ParticleSystem>();
        arrow.objectiveArrow = new GameObject("arrow").AddComponent<RectTransform>();
        arrow.objectiveArrow.gameObject.AddComponent<Image>();
        arrow.objectiveArrow.SetParent(indicator.transform);
        indicator.SetActive(true);
        player.AddComponent<PlayerController>().objectiveIndicator = arrow;

        var go = new GameObject("level");
        go.SetActive(false);
        level = go.AddComponent<LevelController>();
        level.player = player;
        level.enabled = false;
        level.mainCamera = new GameObject("MainCamera").AddComponent<Camera>();
        level.mainCamera.gameObject.AddComponent<CameraFollow>();
        level.crystalsCounter = new GameObject("crystals").AddComponent<CrystalsGameplayHandler>();
        level.crystalsCounter.crystalsText = new GameObject("crystalsText").AddComponent<Text>();
        go.AddComponent<LevelGenerator>().pieceSize = 10f;
        go.SetActive(true);
        player.SetActive(true);

        popup = new GameObject("popup") { tag = "ObjectivePopup" }.AddComponent<ObjectivePopup>();
        popup.textHead = new GameObject("head").AddComponent<Text>();
        popup.objectiveName = new GameObject("name").AddComponent<Text>();
        mission = GameData.Instance.GetCurrentMission();
        // These tests place their own objectives instead of the mission's.
        mission.Objectives.Clear();
        mission.starConditionsList.Clear();
    }

    // The level starts: its MissionController (colours as the scene sets them) takes the mission.
    void Play()
    {
        missions = new GameObject("missions").AddComponent<MissionController>();
        missions.ObjectiveColors = new[] { Color.red, Color.white };
        TestScene.Run(0.05f);
    }

    // An objective object of the level, as its prefab holds it: the objective with its circle
    // (radius 3), text, spawner and UI images; listed in the mission.
    T Objective<T>(Vector3 position, Action<T> setup = null, bool optional = false) where T : MonoBehaviour, IObjectiveHandler
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        go.transform.position = position;
        go.AddComponent<EnemySpawner>();
        go.AddComponent<IngameTextHandler>().textBase = new GameObject("text").AddComponent<Text>();
        var circle = new GameObject("circle").AddComponent<ObjectiveCircle>();
        circle.Radius = 3f;
        circle.transform.SetParent(go.transform, false);
        T objective = go.AddComponent<T>();
        foreach (var field in typeof(T).GetFields())
        {
            if (field.FieldType == typeof(Image)) field.SetValue(objective, new GameObject(field.Name).AddComponent<Image>());
            if (field.FieldType == typeof(string)) field.SetValue(objective, "OBJECTIVE_" + field.Name.ToUpperInvariant());
        }
        if (setup != null) setup(objective);
        go.SetActive(true);
        mission.Objectives.Add(new Objective { Handler = objective, IsOptional = optional });
        return objective;
    }

    void StandIn(Component objective, float seconds)
    {
        player.transform.position = objective.transform.position;
        TestScene.Run(seconds);
    }

    bool LevelEnded { get { return player.GetComponent<PlayerController>().isPlayerDisabled(); } }

    ObjectiveActivateAirDrop AirDrop(Vector3 position)
    {
        return Objective<ObjectiveActivateAirDrop>(position, o =>
        {
            o.collectTime = 1f;
            o.ProgressBar = new GameObject("bar");
            o.EscapePod = new GameObject("pod");
            o.Doors = new GameObject[0];
            o.RoboBuddy = EngineHost.CreatePrefab("robot");
            o.RoboBuddy.AddComponent<RobotFriendController>();
            o.RoboBuddy.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
            o.SpawnEffect = EngineHost.CreatePrefab("spawnEffect");
            o.ExplosionEffect = EngineHost.CreatePrefab("explosion");
            o.gameObject.AddComponent<CapsuleCollider>().radius = 4f;
        });
    }

    // The robots land on the terrain around the pod even when only a few points of the ring
    // around it are terrain (4 pieces under 5 of its 37 casts; 0 and 360 degrees both hit).
    [Fact]
    public void AirDropLandsItsRobotsOnAFewTerrainPoints()
    {
        Level();
        LayerMask.SetLayerName(8, "TerrainPlane");
        var drop = AirDrop(Vector3.zero);
        foreach (var at in new[] { Vector3.forward, Vector3.back, -Vector3.right, Vector3.right })
        {
            var piece = new GameObject("terrain") { layer = 8 };
            piece.transform.position = at * 6f;
            piece.AddComponent<BoxCollider>().size = new Vector3(1f, 0.2f, 1f);
        }
        player.transform.position = new Vector3(0f, 0f, 2f);
        Play();

        TestScene.Run(4.5f);
        Assert.True(drop.IsFinished());
        var robots = UnityEngine.Object.FindObjectsOfType<RobotFriendController>().Select(r => r.transform.position).ToArray();
        Assert.Equal(3, robots.Length);
        Assert.Equal(3, robots.Distinct().Count());
        Assert.All(robots, p => Assert.Equal(6f, new Vector2(p.x, p.z).magnitude, 3));
    }

    // The crystals (optional) are three piles at the level's spawns, each picked up in its circle
    // and counted; the base objective counts the kills made while it is active.
    [Fact]
    public void CrystalsAreCountedAndKillCountEndsTheLevel()
    {
        Level();
        foreach (float distance in new[] { 25f, 30f, 35f })
        {
            var spawn = new GameObject("spawn").AddComponent<PlayerSpawnPoint>();
            spawn.transform.position = new Vector3(distance, 0f, 0f);
            level.GetComponent<LevelGenerator>()._spawns.Add(spawn);
        }
        var kills = Objective<ObjectiveBaseKillCount>(Vector3.zero, o => o.killCount = 2);
        var pile = EngineHost.CreatePrefab("crystals");
        var pileCircle = new GameObject("circle").AddComponent<ObjectiveCircle>();
        pileCircle.Radius = 3f;
        pileCircle.transform.SetParent(pile.transform, false);
        pile.AddComponent<ObjectiveCrystals>().pickUpTime = 0.5f;
        var crystals = Objective<ObjectiveCrystals>(new Vector3(0f, 0f, 10f), o =>
        {
            o.objectiveCrystalsPrefab = pile;
            o.pickUpTime = 0.5f;
            o.minCrystalsAmount = o.maxCrystalsAmount = 4;
        }, optional: true);
        Play();
        Assert.True(crystals.IsActive());

        // The pile the objective sits on first, then the other two.
        var piles = UnityEngine.Object.FindObjectsOfType<ObjectiveCrystals>().OrderBy(p => p != crystals).ToArray();
        Assert.Equal(3, piles.Length);
        foreach (var p in piles) StandIn(p, 0.6f);
        Assert.True(crystals.IsFinished());
        Assert.Equal("12", level.crystalsCounter.crystalsText.text);
        Assert.Equal(crystals.GetLocalizedName(), popup.objectiveName.text);
        Assert.False(LevelEnded);

        GameData.Instance.recordKill(EnemyIds.ENEMY_NONE, null);
        TestScene.Run(0.1f);
        Assert.False(kills.IsFinished());
        GameData.Instance.recordKill(EnemyIds.ENEMY_NONE, null);
        TestScene.Run(0.1f);
        Assert.True(kills.IsFinished());
        Assert.True(LevelEnded);
    }

    [Fact]
    public void OptionalObjectivesAreIndexedAmongTheOptionalOnes()
    {
        Level();
        Objective<ObjectiveBaseKillCount>(Vector3.zero, o => o.killCount = 1);
        var optional = Objective<ObjectiveBaseKillCount>(Vector3.zero, o => o.killCount = 1, optional: true);
        Play();
        Assert.True(optional.IsActive());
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

    // The spawner stops once the player leaves the circle; outside the circle the
    // tutorial's "enter the circle" text is shown.
    [Fact]
    public void FactorySpawnsOnlyWhileThePlayerPlants()
    {
        Level();
        var factory = Objective<ObjectiveDestroyPoisonousFactory>(Vector3.zero);
        Play();
        var spawner = factory.GetComponent<EnemySpawner>();
        TestScene.Run(0.2f);
        Assert.True(spawner.isActive());

        player.transform.position = new Vector3(20f, 0f, 0f);
        TestScene.Run(0.2f);
        Assert.False(spawner.isActive());
        Assert.Equal(Localizer.text("OBJECTIVE_ENTER_CIRCLE"), factory.GetComponent<IngameTextHandler>().textBase.text);
    }

    static Component Handler(int index) { return (Component)GameData.Instance.GetCurrentMission().Objectives[index].Handler; }

    // Walks the player to the objective by dragging on the screen, then fights there, its two grenades' buttons tapped as
    // they come off cooldown.
    static void Stand(int objective, float seconds)
    {
        TestScene.Walk(Handler(objective).transform.position);
        for (float t = 0f; t < seconds - 1e-4f; t += 0.5f)
        {
            for (int i = 0; i < 2; i++) GameObject.Find("SkillButton" + i).GetComponent<Button>().onClick.Invoke();
            TestScene.Fight(Math.Min(0.5f, seconds - t), Handler(objective).transform.position);
        }
    }

    static ResultsScreenHandler Results() { return LevelController.Instance.resultsScreen; }

    static void Tap(string button)
    {
        GameObject.Find(button).GetComponent<Button>().onClick.Invoke();
        TestScene.Run(2f);
    }

    // The shipped missions from the first on (the intro skipped), each reached by the results screen's Continue, the player
    // walking to each objective by a drag: mission 1's capture area
    // with its crystals, the tracker's rows and its three stars; mission 2's swarm (none of its enemies dies unshot, its wave
    // fought down, the bomb planted), air drop and defended target; mission 3 (a boss
    // mission, its cutscene skipped); mission 4's defended chargers and poisonous factory.
    [Fact]
    public void ShippedMissionsCompleteTheirObjectivesListsAndStars()
    {
        PlayGame(0);
        TestScene.SkipIntro();
        ObjectivesTracker tracker = UnityEngine.Object.FindObjectOfType<ObjectivesTracker>();
        var rows = tracker.GetComponentsInChildren<ObjectiveDisplay>().Where(r => r.gameObject != tracker.TemplateDisplay && r != tracker.MandatoryObjectivesHeader && r != tracker.OptionalObjectivesHeader).ToArray();
        Assert.Equal(new[] { "OBJECTIVE_CAPTURE_AREA", "OBJECTIVE_CRYSTALS", "STAR_CONDITION_OPTIONAL_OBJECTIVES", "STAR_CONDITION_HEALTH", "STAR_CONDITION_TIME" }, rows.Select(r => r.ObjectiveName.text).ToArray());
        Stand(1, 2.2f);
        Assert.True(((IObjectiveHandler)Handler(1)).IsFinished());
        Assert.False(rows[0].Checkmark.gameObject.activeSelf);
        Stand(0, 10f);
        TestScene.Run(6f);
        Assert.True(rows[0].Checkmark.gameObject.activeSelf);
        Assert.True(Results().successPanel.activeSelf);
        Assert.Equal(3, GameData.Instance.getStarsCount());
        Assert.All(Results().stars, star => Assert.True(star.CompletedStar.activeSelf));

        Tap("Continue");
        Assert.Equal(1, GameData.Instance.getSessionLevel());
        Assert.IsType<ObjectiveActivateAirDrop>(Handler(0));
        Assert.Same(Handler(0).transform, ((ObjectiveArrow)LevelController.Instance.player.GetComponent<PlayerController>().objectiveIndicator).getTargetObjective());
        // In the swarm's circle, the enemies taken again from their pools after the first kills live on while the
        // player holds fire: no kill comes.
        TestScene.Walk(Handler(2).transform.position);
        TestScene.Fight(2f, Handler(2).transform.position);
        TestScene.Run(0.5f);
        int kills = GameData.Instance.getSessionKillCount();
        Assert.True(kills > 0);
        TestScene.Run(2f);
        Assert.Equal(kills, GameData.Instance.getSessionKillCount());
        Stand(2, 12f);
        Assert.True(((ObjectiveDestroySwarm)Handler(2)).nestColapsedPrefab.activeSelf);
        Stand(0, 3.5f);
        Assert.True(((IObjectiveHandler)Handler(0)).IsFinished());
        Stand(1, 10.5f);
        Assert.True(((IObjectiveHandler)Handler(1)).IsFinished());
        TestScene.Run(6f);
        Assert.True(Results().successPanel.activeSelf);

        Tap("Continue");
        Tap("SkipButton");
        Stand(0, 10f);
        TestScene.Run(6f);

        Tap("Continue");
        Assert.Equal(3, GameData.Instance.getSessionLevel());
        Stand(0, 5.5f);
        Stand(0, 2.5f);
        Assert.True(((IObjectiveHandler)Handler(0)).IsFinished());
        Stand(1, 8.5f);
        TestScene.Run(8f);
        Assert.True(Results().successPanel.activeSelf);
        Assert.Equal(3, GameData.Instance.getHighestCompletedLevel());
    }

    // Mission 2's defended target dies: the mission fails.
    [Fact]
    public void DefendedTargetsDeathFailsTheMission()
    {
        PlayGame(1);
        Stand(0, 3.5f);
        Stand(1, 0.5f);
        Handler(1).GetComponentInChildren<HealthHandler>().setHealth(0f);
        TestScene.Run(3f);
        Assert.True(Results().failurePanel.activeSelf);
        Assert.Equal(0, GameData.Instance.getHighestCompletedLevel());
    }
}
