/*
 * Tests the Rhino boss's actions and the ultra boss's portal on a small hand-built boss-fight
 * level. Level must run first in each test: it sets the shared player field and the game state the
 * actions read. Rhino builds the boss, and adds a BossBehaviour running the given actions in order
 * only when some are passed. Without actions, the test starts and stops a single action itself.
 * Charge and Breath pin every min/max pair to one value so timings are fixed, and RunUntil steps
 * the engine in 0.01 s ticks until a condition holds.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

// Boss fights: the Rhino boss's action assets run by its BossBehaviour, and the ultra-boss portal.
public class BossTests : GameDataTest
{
    /// <summary>
    /// Assigned only by Level, so the PlayerHealth property and every test need Level to have run
    /// first.
    /// </summary>
    GameObject player;

    // A boss-fight event level on the desert planet: the game's core, the level (its controller hosts
    // the actions' coroutines; its Start, which builds the level, is left out), the main camera and
    // the level's register, and a player of 100 health at the origin.
    void Level()
    {
        // GameData on a "GameCore" object, plus an AudioManager with a mixer, as the actions'
        // sounds and damage expect.
        GameObject core = new GameObject("GameCore");
        core.AddComponent<GameData>();
        AudioManager audio = new GameObject("AudioManager").AddComponent<AudioManager>();
        audio.AudioMixerRef = new AudioMixer();
        LiveEventLevelConfig map = ScriptableObject.CreateInstance<LiveEventLevelConfig>();
        map.planetTypeId = PlanetIds.PLANET_DESERT;
        // The desert planet chosen here is why the breath test waits for the "FlameDesert(Clone)"
        // particles and not the jungle or arctic ones.
        GameData.Instance.setBossFightEventSession(new LiveEvent { eventType = "BOSSFIGHT", levelConfig = map });

        new GameObject("LevelInfo").AddComponent<LevelInfo>();
        // The level stays inactive while the controller is added and disabled. A disabled
        // component never gets Start, but Awake still runs at SetActive(true), after the player
        // and camera fields are filled.
        GameObject level = new GameObject("Level");
        level.SetActive(false);
        LevelController controller = level.AddComponent<LevelController>();
        controller.enabled = false;
        player = new GameObject("Player");
        controller.player = player;
        GameObject camera = new GameObject("Main Camera");
        controller.mainCamera = camera.AddComponent<Camera>();
        camera.AddComponent<CameraFollow>();
        level.SetActive(true);

        // The player is given friendly health of 100 and a collider before registerPlayer, so
        // charges and breath can hit and damage it.
        HealthHandler health = player.AddComponent<HealthHandler>();
        health.type = HealthType.TYPE_FRIENDLY;
        health.healthBase = 100;
        player.AddComponent<BoxCollider>();
        player.SetActive(true);
        controller.registerPlayer(player);
    }

    // The Rhino: 1000 health, 12 units away facing the player, turning at speed 5.
    static GameObject Rhino(params BossAction[] actions)
    {
        // Built inactive so BossBehaviour and the other components wake at SetActive(true), with
        // the config already assigned. At z = 12 facing -z, the boss looks straight at the player
        // at the origin.
        GameObject boss = new GameObject("Rhino");
        boss.SetActive(false);
        boss.transform.position = new Vector3(0, 0, 12);
        boss.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, -1));
        boss.AddComponent<Animator>();
        boss.AddComponent<Rigidbody>();
        boss.AddComponent<BoxCollider>();
        HealthHandler health = boss.AddComponent<HealthHandler>();
        health.type = HealthType.TYPE_HOSTILE;
        health.healthBase = 1000;
        ChargeIndicatorArrows arrows = boss.AddComponent<ChargeIndicatorArrows>();
        arrows.RotateToTargetSpeed = 5;
        arrows.Arrows = new GameObject("Arrows");
        arrows.Arrows.transform.SetParent(boss.transform);
        // With no actions there is no BossBehaviour, and the test drives one action by hand
        // through StartAction and StopAction.
        if (actions.Length > 0)
        {
            BossFightConfig config = ScriptableObject.CreateInstance<BossFightConfig>();
            BossActionContainer container = new BossActionContainer();
            container.Actions.AddRange(actions);
            config.ActionContainers.Add(container);
            boss.AddComponent<BossBehaviour>().BossFightConfig = config;
        }
        boss.SetActive(true);
        return boss;
    }

    static RhinoChargeToPlayerAction Charge(float chargeTime, float collisionStun, float fatigueStun)
    {
        RhinoChargeToPlayerAction charge = ScriptableObject.CreateInstance<RhinoChargeToPlayerAction>();
        // Setting each min and max to the same value makes every random draw fixed: 0.3 s
        // pre-charge, speed 10 and the given times.
        charge.PreChargeTimeMin = charge.PreChargeTimeMax = 0.3f;
        charge.ChargeTimeMin = charge.ChargeTimeMax = chargeTime;
        charge.ChargeSpeedMin = charge.ChargeSpeedMax = 10;
        charge.InStunHitDamageMultiplier = 2;
        charge.StunAfterCollisionTimeMin = charge.StunAfterCollisionTimeMax = collisionStun;
        charge.StunAfterFatigueTimeMin = charge.StunAfterFatigueTimeMax = fatigueStun;
        return charge;
    }

    static RhinoConeBreathAction Breath()
    {
        RhinoConeBreathAction breath = ScriptableObject.CreateInstance<RhinoConeBreathAction>();
        breath.Duration = 0.5f;
        breath.DamagePerSecond = 40;
        breath.PrepareToRoar = 0.1f;
        breath.PostRoar = 0.1f;
        breath.FlameParticlesDesertPrefab = Flame("FlameDesert");
        breath.FlameParticlesJunglePrefab = Flame("FlameJungle");
        breath.FlameParticlesArcticPrefab = Flame("FlameArctic");
        return breath;
    }

    static GameObject Flame(string name)
    {
        GameObject flame = new GameObject(name);
        flame.AddComponent<ParticleSystem>();
        return flame;
    }

    static void RunUntil(Func<bool> done, float timeout)
    {
        // At most timeout / 0.01 steps, for example 100 for a 1 s timeout. done() is checked again
        // after the loop, so a condition never met fails the test.
        for (float t = 0; t < timeout && !done(); t += 0.01f) EngineHost.Step(0.01f);
        Assert.True(done());
    }

    float PlayerHealth { get { return player.GetComponent<HealthHandler>().getHealth(); } }

    // The boss walks to within 8 units of the player (speed 4, 1 s), idles, charges into the player
    // (20 damage, recoil), is stunned (hits on it doubled), then breathes fire on the player.
    [Fact]
    public void RhinoRunsItsActionsAgainstThePlayer()
    {
        Level();
        RhinoMoveToPlayerAction move = ScriptableObject.CreateInstance<RhinoMoveToPlayerAction>();
        RhinoRandomTimeIdleAction idle = ScriptableObject.CreateInstance<RhinoRandomTimeIdleAction>();
        idle.IdeTimeMin = idle.IdleTimeMax = 0.2f;
        GameObject boss = Rhino(move, idle, Charge(2, 1, 0.5f), Breath());
        HealthHandler bossHealth = boss.GetComponent<HealthHandler>();

        // Half a second in, the move action has started walking toward the player.
        TestScene.Run(0.5f, 0.01f);
        Assert.True(boss.GetComponent<Animator>().GetBool("IsMoving"));
        RunUntil(() => !boss.GetComponent<Animator>().GetBool("IsMoving"), 1f);
        // 12 units away, stopping at 8: the 4 units at speed 4 take about the 1 s timeout.
        Assert.InRange(boss.transform.position.z, 7.9f, 8.01f);
        Assert.Null(boss.GetComponent<TargetChaseHandler>());

        // After the 0.2 s idle and 0.3 s pre-charge, a 2 s charge at speed 10 reaches the player
        // at the origin. The hit costs 20 health and leaves the boss about 1 unit in front.
        RunUntil(() => PlayerHealth < 100, 2f);
        Assert.Equal(80, PlayerHealth);
        Assert.InRange(boss.transform.position.z, 0.5f, 1.5f);
        Assert.True(boss.GetComponent<Animator>().GetBool("IsStunned"));
        Assert.NotNull(player.GetComponent<RhinoCollisionMovingPlayer>());
        Assert.Equal(3f, LevelController.Instance.mainCamera.GetComponent<CameraFollow>().shakeStrength);
        // During the stun, hits count double (InStunHitDamageMultiplier 2), so 10 damage takes 20:
        // 1000 to 980.
        bossHealth.getHit(Vector3.zero, 10, DamageType.TYPE_DEFAULT, player);
        Assert.Equal(980, bossHealth.getHealth());

        TestScene.Run(0.6f, 0.01f);
        Assert.InRange(player.transform.position.z, -2.6f, -2.4f);  // 0.5 s at 5 u/s, away from the boss
        TestScene.Run(0.6f, 0.01f);
        Assert.False(boss.GetComponent<Animator>().GetBool("IsStunned"));
        // The 1 s collision stun has passed, so the same hit now takes only 10: 980 to 970.
        bossHealth.getHit(Vector3.zero, 10, DamageType.TYPE_DEFAULT, player);
        Assert.Equal(970, bossHealth.getHealth());

        RunUntil(() => boss.GetComponentsInChildren<ParticleSystem>().Any(f => f.name == "FlameDesert(Clone)"), 1f);
        TestScene.Run(0.7f, 0.01f);
        // From 80, 0.6 s at 40 per second is 24, leaving about 56.
        Assert.InRange(PlayerHealth, 55, 57);  // 40 per second for the 0.5 s breath and 0.1 s after
    }

    // The ultra boss's portal: the spawn effect at once, the portal 2.2 s later and its rumble and
    // loop 0.5 s after that; turning it off stops the emitters and the loop.
    [Fact]
    public void PortalOpensThenTurnsOff()
    {
        Level();
        // Fetched up front so its audio sources can be checked before and after the loop should
        // start.
        SoundSpecs loop = ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_ULTRA_BOSS_PORTAL_LOOP);
        GameObject portal = new GameObject("Portal");
        // The portal stays inactive until its effects are assigned, so its startup sees them.
        portal.SetActive(false);
        ParticleSystem spawn = Child(portal, "spawn");
        ParticleSystem effect = Child(portal, "portal");
        PortalScript script = portal.AddComponent<PortalScript>();
        TestScene.Set(script, "spawnEffect", spawn);
        TestScene.Set(script, "portalEffect", effect);
        script.ExplosionParticles = Child(portal, "explosion");
        portal.SetActive(true);

        Assert.True(spawn.gameObject.activeSelf);
        // Nothing at 2.1 s, the portal by 2.3 s: it appears 2.2 s after the spawn effect.
        TestScene.Run(2.1f);
        Assert.False(effect.gameObject.activeSelf);
        TestScene.Run(0.2f);
        Assert.True(effect.gameObject.activeSelf);
        Assert.DoesNotContain(loop.sources, s => s.isPlaying);
        // By 2.8 s the rumble plays and the loop plays with looping on.
        TestScene.Run(0.5f);
        Assert.True(ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_ULTRA_BOSS_INTRO_RUMBLE).sources.Single().isPlaying);
        Assert.True(loop.sources.Single().isPlaying && loop.sources.Single().loop);

        script.TurnOffPortal();
        Assert.False(spawn.emission.enabled || effect.emission.enabled);
        Assert.False(loop.sources.Single().isPlaying);
    }

    /// <summary>
    /// Each child starts inactive, so the asserts see only the activations the portal itself makes.
    /// </summary>
    static ParticleSystem Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        child.SetActive(false);
        return child.AddComponent<ParticleSystem>();
    }

    // A charge that runs out of time without hitting anything stuns for the fatigue time, not
    // the collision time; a looping stun sound loops; a breath cut off mid-roar breathes
    // fire again when next started, and a charge cut off in its stun charges again.
    [Fact]
    public void ChargeWithoutHitStunsForTheFatigueTime()
    {
        Level();
        // 42 units apart, a 0.1 s charge at speed 10 covers only 1 unit and cannot hit the player.
        player.transform.position = new Vector3(0, 0, -30);
        GameObject boss = Rhino();
        RhinoChargeToPlayerAction charge = Charge(0.1f, 3, 0.5f);
        bool ended = false;
        charge.ActionEnded = a => ended = true;
        charge.StartAction(boss, player);

        // 0.3 s pre-charge plus 0.1 s charge ends before 0.45 s, so the stun is the 0.5 s fatigue
        // stun and not the 3 s collision stun. The action then ends within the next second.
        TestScene.Run(0.45f, 0.01f);
        Assert.True(boss.GetComponent<Animator>().GetBool("IsStunned"));
        RunUntil(() => ended, 1f);
    }

    [Fact]
    public void LoopingStunSoundLoops()
    {
        Level();
        GameObject boss = Rhino();
        // A 2 s charge from 12 units reaches the player at the origin, so the stun after the
        // collision plays the looping sound.
        RhinoChargeToPlayerAction charge = Charge(2, 1, 0.5f);
        charge.StunParticlePrefab = new GameObject("Stars");
        charge.StunSound = SoundIds.SOUND_EXP_LOOP;
        charge.LoopStunSound = true;
        charge.StartAction(boss, player);

        SoundSpecs stun = ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_EXP_LOOP);
        RunUntil(() => stun.sources.Any(s => s.isPlaying), 2f);
        Assert.True(stun.sources.Single().loop);
    }

    [Fact]
    public void BreathCutOffMidRoarBreathesAgain()
    {
        Level();
        GameObject boss = Rhino();
        // Three units away, the player stands in the breath's cone.
        boss.transform.position = new Vector3(0, 0, 3);
        RhinoConeBreathAction breath = Breath();
        breath.StartAction(boss, player);
        // 0.1 s of roar preparation leaves about 0.2 s of breathing before the stop, enough to
        // cost some health.
        TestScene.Run(0.3f, 0.01f);
        breath.StopAction();
        Assert.True(PlayerHealth < 100);

        float before = PlayerHealth;
        breath.StartAction(boss, player);
        TestScene.Run(0.5f, 0.01f);
        Assert.True(PlayerHealth < before);
    }

    [Fact]
    public void ChargeCutOffInItsStunChargesAgain()
    {
        Level();
        player.transform.position = new Vector3(0, 0, -30);
        GameObject boss = Rhino();
        // A 3 s fatigue stun keeps the boss stunned when the action is stopped at 0.45 s.
        RhinoChargeToPlayerAction charge = Charge(0.1f, 3, 3);
        charge.StartAction(boss, player);
        TestScene.Run(0.45f, 0.01f);
        Assert.True(boss.GetComponent<Animator>().GetBool("IsStunned"));
        charge.StopAction();

        charge.StartAction(boss, player);
        // Restarting clears the stun at once. The test then waits for the HomingMovementHandler
        // the new charge adds after its pre-charge.
        Assert.False(boss.GetComponent<Animator>().GetBool("IsStunned"));
        RunUntil(() => boss.GetComponent<HomingMovementHandler>() != null, 1f);
    }
}
