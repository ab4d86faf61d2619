using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

// Objectives (J11) and their HUD (J12) as a level plays them: the MissionController takes the
// current mission of the shipped campaign (mission 1), whose objectives are the level's objects.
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

    [Fact]
    public void J11_CaptureAreaThenAirDropCompleteWhileThePlayerStandsInTheirCircles()
    {
        Level();
        var capture = Objective<ObjectiveCaptureArea>(new Vector3(10f, 0f, 0f), o =>
        {
            o.captureTimeSeconds = 1f;
            o.collidersDisabledOnComplete = new Collider[0];
        });
        var drop = AirDrop(new Vector3(-10f, 0f, 0f));
        Play();
        Assert.True(capture.IsActive());
        Assert.False(drop.IsActive());

        StandIn(capture, 0.5f);
        Assert.False(capture.IsFinished());
        StandIn(capture, 0.8f);
        Assert.True(capture.IsFinished());
        Assert.True(drop.IsActive());
        Assert.Equal(capture.GetLocalizedName(), popup.objectiveName.text);
        Assert.False(LevelEnded);

        StandIn(drop, 1.3f);
        Assert.True(drop.IsFinished());
        Assert.True(missions.AreAllMandatoryObjectivesCompleted());
        Assert.True(LevelEnded);
    }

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

    // S13: the robots land on the terrain around the pod even when only a few points of the ring
    // around it are terrain (4 pieces under 5 of its 37 casts; 0 and 360 degrees both hit).
    [Fact]
    public void J11_AirDropLandsItsRobotsOnAFewTerrainPoints()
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

    // Defend a target for defendTime, then defend the chargers (the timer runs twice as fast per
    // charger alive) and collect the battery in the circle.
    [Fact]
    public void J11_DefendObjectivesCompleteWhileTheirTargetsLive()
    {
        Level();
        var target = Defend<ObjectiveDefendTarget>(new Vector3(10f, 0f, 0f), 1, o => o.defendTime = 1f);
        var chargers = Defend<ObjectiveDefendChargers>(new Vector3(-10f, 0f, 0f), 2, o =>
        {
            o.defendTime = 2f;
            o.collectTime = 0.5f;
            o.chargingEffects = new GameObject[0];
        });
        Play();

        StandIn(target, 0.5f);
        player.transform.position = Vector3.zero;
        TestScene.Run(0.6f);
        Assert.True(target.IsFinished());
        Assert.True(chargers.IsActive());

        StandIn(chargers, 0.55f);
        Assert.True(chargers.isDefendPhaseFinished());
        Assert.False(chargers.IsFinished());
        TestScene.Run(0.6f);
        Assert.True(chargers.IsFinished());
        Assert.True(LevelEnded);
    }

    [Fact]
    public void J11_DefendTargetFailsTheLevelWhenItsTargetDies()
    {
        Level();
        var target = Defend<ObjectiveDefendTarget>(new Vector3(10f, 0f, 0f), 1, o => o.defendTime = 5f);
        Play();
        StandIn(target, 0.5f);
        Assert.False(LevelEnded);

        target.GetComponentsInChildren<HealthHandler>()[0].setHealth(0f);
        TestScene.Run(0.1f);
        Assert.True(target.isFailed());
        Assert.False(target.IsFinished());
        Assert.True(LevelEnded);
        Assert.False(missions.AreAllMandatoryObjectivesCompleted());
    }

    T Defend<T>(Vector3 position, int targets, Action<T> setup) where T : ObjectiveDefendTarget
    {
        return Objective<T>(position, o =>
        {
            var health = new HealthHandler[targets];
            var attack = new AttackTarget[targets];
            for (int i = 0; i < targets; i++)
            {
                var t = new GameObject("target" + i);
                t.transform.SetParent(o.transform, false);
                health[i] = t.AddComponent<HealthHandler>();
                health[i].healthBase = 100;
                health[i].healthScalesInMultiplayer = false;
                attack[i] = t.AddComponent<AttackTarget>();
                attack[i].defaultPriority = 5;
            }
            o.healthBase = new Image[0];
            TestScene.Set(o, "_healthHandler", health);
            TestScene.Set(o, "_attackTarget", attack);
            TestScene.Set(o, "_explosionEffect", Enumerable.Range(0, targets).Select(i => new GameObject("boom").AddComponent<ParticleSystem>()).ToArray());
            TestScene.Set(o, "_destroyedEffect", Enumerable.Range(0, targets).Select(i => { var e = new GameObject("wreck"); e.SetActive(false); return e; }).ToArray());
            setup(o);
        });
    }

    // The swarm's spawner sends its enemies (pooled from the enemy specs) once the player enters
    // the circle; when they are all killed the bomb is planted in the circle and the nest blows up.
    [Fact]
    public void J11_SwarmCompletesOnceItsEnemiesAreKilledAndTheBombIsPlanted()
    {
        Level();
        var enemy = EngineHost.CreatePrefab("enemy");
        var specs = ScriptableObject.CreateInstance<ListConfig<EnemySpecs, EnemyIds>>();
        specs.list.Add(null);
        specs.list.Add(new EnemySpecs { prefab = enemy, initialPoolSize = 2 });
        EngineHost.SetResource("Config/Lists/EnemySpecs", specs);
        ListConfig<EnemySpecs, EnemyIds>.createPools(null);

        var swarm = Objective<ObjectiveDestroySwarm>(new Vector3(10f, 0f, 0f), o =>
        {
            o.bombPlantingTime = 1f;
            o.nestPrefab = new GameObject("nest");
            o.nestColapsedPrefab = new GameObject("collapsed");
            var spawner = o.GetComponent<EnemySpawner>();
            spawner.enemies = new[] { (EnemyIds)1 };
            spawner.enemiesToSpawn = 2;
            spawner.spawnInterval = 0.1f;
        });
        Play();
        StandIn(swarm, 0.5f);
        var spawned = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith("enemy")).ToArray();
        Assert.Equal(2, spawned.Length);
        Assert.Equal(0f, swarm.GetProgress());

        TestScene.Run(1.5f);
        Assert.False(swarm.IsFinished());
        foreach (var t in spawned) t.gameObject.SetActive(false);
        TestScene.Run(1.2f);
        Assert.True(swarm.IsFinished());
        Assert.False(LevelEnded);
        TestScene.Run(1.6f);
        Assert.False(swarm.nestPrefab.activeSelf);
        Assert.True(swarm.nestColapsedPrefab.activeSelf);
        Assert.True(LevelEnded);
    }

    // The crystals (optional) are three piles at the level's spawns, each picked up in its circle
    // and counted; the base objective counts the kills made while it is active.
    [Fact]
    public void J11_CrystalsAreCountedAndKillCountEndsTheLevel()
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

    // S25: the spawner stops once the player leaves the circle; S26: outside the circle the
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

    class Star : StarConditionScript
    {
        public override bool getIsSuccess() { return false; }
        public override string getDescription() { return "star " + value; }
    }

    // The HUD: the tracker lists the mandatory objectives and the stars not obtained yet, a row
    // checks off its objective, the arrow points at the active objective (none for a kill count),
    // and a star row of the results shows the star the save holds.
    [Fact]
    public void J12_TrackerRowsArrowAndStarsFollowTheMission()
    {
        var save = new PlayerData();
        save.obtainedMissionStars.Add(new PlayerData.IntEntry { key = 0, value = 1 });
        Directory.CreateDirectory(SaveFolder);
        File.WriteAllText(Path.Combine(SaveFolder, "playerdata.json"), JsonUtility.ToJson(save));
        Level();
        for (int i = 0; i < 3; i++)
        {
            var star = new GameObject("star").AddComponent<Star>();
            mission.starConditionsList.Add(new StarCondition { starConditionScript = star, starConditionValue = i });
        }
        var kills = Objective<ObjectiveBaseKillCount>(Vector3.zero, o => o.killCount = 1);
        var capture = Objective<ObjectiveCaptureArea>(new Vector3(0f, 0f, 10f), o =>
        {
            o.captureTimeSeconds = 1f;
            o.collidersDisabledOnComplete = new Collider[0];
        });
        var tracker = Tracker();
        Play();

        var rows = tracker.GetComponentsInChildren<ObjectiveDisplay>().Where(r => r.gameObject != tracker.TemplateDisplay && r != tracker.MandatoryObjectivesHeader).ToArray();
        Assert.Equal(new[] { kills.GetLocalizedName(), capture.GetLocalizedName(), "star 0", "star 2" }, rows.Select(r => r.ObjectiveName.text).ToArray());
        Assert.True(tracker.StarConditionsHeader.activeSelf);
        Assert.False(arrow.gameObject.activeSelf);
        Assert.False(rows[0].Checkmark.gameObject.activeSelf);

        GameData.Instance.recordKill(EnemyIds.ENEMY_NONE, null);
        TestScene.Run(0.1f);
        Assert.True(rows[0].Checkmark.gameObject.activeSelf);
        Assert.False(rows[1].Checkmark.gameObject.activeSelf);
        Assert.True(arrow.gameObject.activeSelf);
        Assert.Same(capture.transform, arrow.getTargetObjective());
        Assert.True((arrow.transform.up - Vector3.forward).magnitude < 0.01f);
        player.transform.position = new Vector3(10f, 0f, 10f);
        TestScene.Run(0.1f);
        Assert.True((arrow.transform.up - -Vector3.right).magnitude < 0.01f);

        var starRow = new GameObject("starRow").AddComponent<MissionStarUIHandler>();
        starRow.CompletedStar = new GameObject("completed");
        starRow.EmptyStar = new GameObject("empty");
        starRow.StarConditionText = new GameObject("text").AddComponent<Text>();
        starRow.StarIndex = 1;
        starRow.SetStarCondition(mission.starConditionsList[1], 1);
        Assert.True(starRow.CompletedStar.activeSelf);
        Assert.False(starRow.EmptyStar.activeSelf);
        Assert.Equal("star 1", starRow.StarConditionText.text);
        starRow.StarIndex = 2;
        starRow.SetStarState(1);
        Assert.False(starRow.CompletedStar.activeSelf);
    }

    // The objectives tracker of the level's HUD: its template row (objective display + star
    // condition handler), the headers and the list arrow.
    ObjectivesTracker Tracker()
    {
        var go = new GameObject("tracker");
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        var tracker = go.AddComponent<ObjectivesTracker>();
        tracker.MandatoryObjectivesHeader = new GameObject("mandatory").AddComponent<ObjectiveDisplay>();
        tracker.MandatoryObjectivesHeader.ObjectiveName = new GameObject("name").AddComponent<Text>();
        tracker.MandatoryObjectivesHeader.transform.SetParent(go.transform, false);
        tracker.StarConditionsHeader = new GameObject("stars");
        tracker.StarConditionsHeader.transform.SetParent(go.transform, false);
        tracker.HideArrow = new GameObject("hide").AddComponent<RectTransform>();
        tracker.HideArrow.SetParent(go.transform, false);

        var row = new GameObject("row");
        row.SetActive(false);
        row.AddComponent<RectTransform>();
        var display = row.AddComponent<ObjectiveDisplay>();
        row.AddComponent<StarConditionHandler>();
        display.ObjectiveProgress = Child<Image>(row, "progress");
        display.ObjectiveName = Child<Text>(row, "name");
        display.Checkmark = Child<Image>(row, "check");
        display.ObjectiveColor = Child<Image>(row, "color");
        display.ObjectiveCompleteEffect = new GameObject("effect");
        display.ObjectiveCompleteEffect.transform.SetParent(row.transform, false);
        display.ObjectiveCompleteEffect.SetActive(false);
        row.transform.SetParent(go.transform, false);
        row.SetActive(true);
        tracker.TemplateDisplay = row;
        go.SetActive(true);
        return tracker;
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var child = new GameObject(name).AddComponent<T>();
        child.transform.SetParent(parent.transform, false);
        return child;
    }
}
