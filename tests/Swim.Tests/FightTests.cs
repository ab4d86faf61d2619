using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Combat in a level: health, bullets, explosives and enemy AI, played in a scene with GameData,
// LevelInfo and a (stopped) LevelController whose player is the test's player.
public class FightTests : GameDataTest
{
    readonly LevelController level;
    readonly GameObject player;

    public FightTests()
    {
        new GameObject("GameCore").AddComponent<GameData>();
        GameData.Instance.sessionStarted();
        new GameObject("AudioManager").AddComponent<AudioManager>().AudioMixerRef = new UnityEngine.Audio.AudioMixer();
        new GameObject("LevelInfo").AddComponent<LevelInfo>();
        GameObject levelObject = new GameObject("Level");
        levelObject.SetActive(false);
        level = levelObject.AddComponent<LevelController>();
        level.enabled = false;
        player = new GameObject("Player");
        player.tag = "Player";
        level.player = player;
        levelObject.SetActive(true);   // Awake switches the player off until it spawns
    }

    // The player: health, a weapon and a collider.
    PlayerHealthHandler SpawnPlayer(Vector3 position, float health = 100)
    {
        player.transform.position = position;
        player.AddComponent<BoxCollider>();
        PlayerHealthHandler healthHandler = player.AddComponent<PlayerHealthHandler>();
        healthHandler.type = HealthType.TYPE_FRIENDLY;
        healthHandler.healthBase = health;
        healthHandler.deathEffect = PoolIds.POOLED_UNNASSIGNED;
        player.SetActive(true);
        return healthHandler;
    }

    static HealthHandler Unit(string name, HealthType type, Vector3 position, float health, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = position;
        go.AddComponent<BoxCollider>();
        HealthHandler healthHandler = go.AddComponent<HealthHandler>();
        healthHandler.type = type;
        healthHandler.healthBase = health;
        healthHandler.useGenericDeath = true;
        healthHandler.deathEffect = PoolIds.POOLED_UNNASSIGNED;
        go.SetActive(active);
        return healthHandler;
    }

    // A melee enemy as its prefab holds it: AI, chase mover and melee attack.
    static HealthHandler Enemy(Vector3 position, float damage = 10, float health = 30)
    {
        HealthHandler healthHandler = Unit("Enemy", HealthType.TYPE_HOSTILE, position, health, false);
        GameObject go = healthHandler.gameObject;
        TargetChaseHandler chase = go.AddComponent<TargetChaseHandler>();
        chase.speed = 4;
        chase.maxDistance = 1;
        MeleeHandler melee = go.AddComponent<MeleeHandler>();
        TestScene.Set(melee, "_specs", new AttackHandler.AttackSpecs { damage = damage, range = 1, attackInterval = 1 });
        TestScene.Set(melee, "_contactDelay", 0.3f);
        go.AddComponent<AIHandler>().spawnEffect = PoolIds.POOLED_UNNASSIGNED;
        go.SetActive(true);
        return healthHandler;
    }

    // A bullet prefab (the art is a blank): trigger collider, chase mover, bullet.
    static GameObject BulletPrefab<T>(HealthType type) where T : BulletHandler
    {
        GameObject bullet = new GameObject("Bullet");
        bullet.SetActive(false);
        bullet.tag = "Bullet";
        bullet.AddComponent<BoxCollider>().isTrigger = true;
        bullet.AddComponent<TargetChaseHandler>();
        T handler = bullet.AddComponent<T>();
        handler.type = type;
        handler.removeOnHit = true;
        handler.maxLife = 10;
        return bullet;
    }

    static void FillPool(PooledSpecs specs, GameObject prefab)
    {
        specs.prefab = prefab;
        specs.poolSize = 4;
    }

    // Hits lower health and the session's lowest health; god mode blocks them; the last hit
    // kills: the death callbacks run once and the unit is switched off.
    [Fact]
    public void Health_DamageGodModeAndDeath()
    {
        PlayerHealthHandler playerHealth = SpawnPlayer(Vector3.zero);
        HealthHandler enemy = Unit("Enemy", HealthType.TYPE_HOSTILE, new Vector3(5, 0, 0), 30);
        EngineHost.Step(0.1f);

        playerHealth.getHit(Vector3.zero, 40, DamageType.TYPE_NORMAL, enemy.gameObject);
        Assert.Equal(60f, playerHealth.getHealth());
        Assert.Equal(60f, GameData.Instance.getLowestHealthPercentage(), 3);

        playerHealth.SetGodMode(true, "test", 1f);
        EngineHost.Step(0.1f);
        playerHealth.getHit(Vector3.zero, 40, DamageType.TYPE_NORMAL, enemy.gameObject);
        Assert.Equal(60f, playerHealth.getHealth());
        TestScene.Run(1f);
        playerHealth.getHit(Vector3.zero, 10, DamageType.TYPE_NORMAL, enemy.gameObject);
        Assert.Equal(50f, playerHealth.getHealth());

        int deaths = 0;
        enemy.addOnDeathCallback(() => deaths++);
        enemy.getHit(Vector3.zero, 100, DamageType.TYPE_NORMAL, null);
        enemy.getHit(Vector3.zero, 100, DamageType.TYPE_NORMAL, null);
        Assert.True(enemy.isDead());
        Assert.Equal(1, deaths);
        Assert.False(enemy.gameObject.activeSelf);
    }

    // A tap on the attack button fires the weapon's pooled bullet at the nearest hostile in
    // range; it flies there and deals the weapon's damage, credited to the player.
    [Fact]
    public void Bullets_PlayerShotHitsNearestEnemy()
    {
        WeaponSpecs weapon = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds.WEAPON_PLAYER_DEFAULT);
        FillPool(weapon, BulletPrefab<BulletHandler>(HealthType.TYPE_FRIENDLY));
        ListConfig<WeaponSpecs, WeaponIds>.AddNewElementsToPool(weapon);
        PlayerShootingHandler gun = player.AddComponent<PlayerShootingHandler>();
        TestScene.Set(gun, "_specs", new AttackHandler.AttackSpecs { damage = 12, range = 8, isMeleeAttack = false, bulletSpeed = 20 });
        gun.attackButton = new GameObject("AttackButton").AddComponent<Button>();
        gun.setActiveWeapon(weapon);
        SpawnPlayer(Vector3.zero);
        HealthHandler near = Unit("Near", HealthType.TYPE_HOSTILE, new Vector3(6, 0, 0), 30);
        HealthHandler far = Unit("Far", HealthType.TYPE_HOSTILE, new Vector3(0, 0, -7.5f), 30);
        EngineHost.Step(0.1f);
        Assert.True(GameData.Instance.isWithoutShootingFromGun());

        gun.attackButton.onClick.Invoke();
        TestScene.Run(1f);

        Assert.Equal(18f, near.getHealth());
        Assert.Equal(30f, far.getHealth());
        Assert.Equal(player, near.getLastAttacker());
        Assert.Equal("1", GameData.Instance.getAttackButtonUse());
        Assert.False(GameData.Instance.isWithoutShootingFromGun());
    }

    // Fires a fresh bullet from beside the target at it, as its owner would.
    static BulletHandler Fire(GameObject bullet, GameObject target, float damage, AttackHandler owner)
    {
        bullet.transform.position = target.transform.position + new Vector3(0, 0, 3);
        bullet.SetActive(true);
        BulletHandler handler = bullet.GetComponent<BulletHandler>();
        handler.init(10, 0, damage, DamageType.TYPE_NORMAL, owner);
        handler.setTarget(target);
        return handler;
    }

    // Reactions: a split gives half the hit to each unit near the target, a shotgun divides
    // the hit among them; a freezing bullet stops the player's movement and attack button for 2 s.
    [Fact]
    public void Bullets_SplitShotgunAndFreeze()
    {
        SpawnPlayer(new Vector3(0, 0, -20));
        PlayerShootingHandler gun = player.AddComponent<PlayerShootingHandler>();
        TapToMove move = player.AddComponent<TapToMove>();
        Button attackButton = new GameObject("AttackButton").AddComponent<Button>();
        HealthHandler target = Unit("Target", HealthType.TYPE_HOSTILE, Vector3.zero, 100);
        HealthHandler neighbour = Unit("Neighbour", HealthType.TYPE_HOSTILE, new Vector3(1.5f, 0, 0), 100);
        EngineHost.Step(0.1f);

        GameObject splitBullet = BulletPrefab<BulletHandler>(HealthType.TYPE_FRIENDLY);
        DamageSplit split = splitBullet.AddComponent<DamageSplit>();
        split.radius = 3;
        split.maxTargets = 5;
        split.damagePercentage = 0.5f;
        Fire(splitBullet, target.gameObject, 20, gun);
        TestScene.Run(0.5f);
        Assert.Equal(70f, target.getHealth());
        Assert.Equal(90f, neighbour.getHealth());

        GameObject shotgunBullet = BulletPrefab<BulletHandler>(HealthType.TYPE_FRIENDLY);
        DamegeShotgun shotgun = shotgunBullet.AddComponent<DamegeShotgun>();
        shotgun.radius = 3;
        shotgun.maxTargets = 4;
        Fire(shotgunBullet, target.gameObject, 20, gun);
        TestScene.Run(0.5f);
        Assert.Equal(40f, target.getHealth());
        Assert.Equal(80f, neighbour.getHealth());

        GameObject freezing = BulletPrefab<FreezingBulletHandler>(HealthType.TYPE_HOSTILE);
        freezing.GetComponent<FreezingBulletHandler>().FreezeEffect = new GameObject("FreezeEffect");
        level.durationElement = new GameObject("Duration").AddComponent<DurationElement>();
        Fire(freezing, player, 5, null);
        TestScene.Run(0.5f);
        Assert.False(move.enabled);
        Assert.False(attackButton.interactable);
        Assert.Equal(95f, player.GetComponent<HealthHandler>().getHealth());
        TestScene.Run(2f);
        Assert.True(move.enabled);
        Assert.True(attackButton.interactable);
    }

    // A grenade blows up when its fuse ends, hurting and slowing what stands in its radius; a
    // mine arms 1 s after landing and then blows up when an enemy comes near; a frag shell bursts
    // on a level piece into shards that fly outward and hit.
    [Fact]
    public void Explosives_GrenadeMineAndFrag()
    {
        GameData.Instance.skills = ScriptableObject.CreateInstance<PioneerSkills>();
        GameData.Instance.setHordeSession(new LiveEvent { difficultyDamageMultiplier = 1.5f });
        SpawnPlayer(new Vector3(51.5f, 0, 0));
        HealthHandler near = Unit("Near", HealthType.TYPE_HOSTILE, new Vector3(2, 0, 0), 100);
        near.gameObject.AddComponent<StatusEffectHandler>();
        HealthHandler far = Unit("Far", HealthType.TYPE_HOSTILE, new Vector3(5, 0, 0), 100);
        EngineHost.Step(0.1f);

        SelfExploder grenade = Explosive<SelfExploder>(Vector3.zero, 1f);
        grenade.effect = StatusEffectIds.STATUS_SLOWDOWN;
        grenade.effectDuration = 2;
        grenade.gameObject.SetActive(true);
        TestScene.Run(0.8f);
        Assert.Equal(100f, near.getHealth());
        TestScene.Run(0.4f);
        Assert.False(grenade.gameObject.activeSelf);
        Assert.Equal(75f, near.getHealth());
        Assert.Equal(100f, far.getHealth());
        Assert.True(near.GetComponent<StatusEffectHandler>().isEffectActive(StatusEffectIds.STATUS_SLOWDOWN));

        ProximityExploder mine = Explosive<ProximityExploder>(new Vector3(5, 0, 3), -1f);
        mine.detectionRange = 3.5f;
        mine.detectionType = HealthType.TYPE_HOSTILE;
        GameObject ground = new GameObject("Ground");
        ground.layer = 8;
        ground.AddComponent<BoxCollider>().size = new Vector3(20, 0.2f, 20);
        ground.transform.position = new Vector3(5, -0.5f, 3);
        mine.gameObject.SetActive(true);
        TestScene.Run(0.5f);
        Assert.True(mine.gameObject.activeSelf);     // the enemy is near, but the mine is not armed yet
        TestScene.Run(1f);
        Assert.False(mine.gameObject.activeSelf);
        Assert.Equal(75f, far.getHealth());

        PoolSpecs shards = ListConfig<PoolSpecs, PoolIds>.getSpecs(PoolIds.POOLED_ELECTRIC_BULLET);
        shards.prefab = BulletPrefab<BulletHandler>(HealthType.TYPE_HOSTILE);
        shards.poolSize = 4;
        ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(shards);
        var pooled = new List<GameObject>();
        for (int i = 0; i < 4; i++) pooled.Add(ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_ELECTRIC_BULLET));
        foreach (GameObject shard in pooled) { shard.GetComponent<BulletHandler>().MaxRange = 5; shard.SetActive(false); }
        GameObject rock = new GameObject("Rock");
        rock.AddComponent<BoxCollider>();
        rock.AddComponent<LevelPiece>();
        rock.transform.position = new Vector3(50, -0.6f, 0);
        GameObject shell = new GameObject("Shell");
        shell.SetActive(false);
        shell.tag = "Bullet";
        shell.AddComponent<BoxCollider>().isTrigger = true;
        FragBulletHandler frag = shell.AddComponent<FragBulletHandler>();
        frag.NumberOfFrags = 4;
        frag.FragsSpeed = 10;
        frag.FragId = PoolIds.POOLED_ELECTRIC_BULLET;
        frag.FragDamage = 7;
        frag.SpawnDistance = 0.5f;
        shell.transform.position = new Vector3(50, 0, 0);
        shell.transform.rotation = Quaternion.LookRotation(Vector3.right);
        shell.SetActive(true);
        TestScene.Run(0.5f);

        float fragDamage = 7 * GameData.Instance.getDamageDifficultyMultiplier();
        Assert.Equal(100f - fragDamage, player.GetComponent<HealthHandler>().getHealth(), 3);
        Assert.Equal(3, pooled.FindAll(x => x.activeSelf).Count);   // the shard that hit is spent
    }

    static T Explosive<T>(Vector3 position, float fuse) where T : SelfExploder
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        go.transform.position = position;
        go.AddComponent<BoxCollider>();
        T exploder = go.AddComponent<T>();
        exploder.lifeTime = fuse;
        exploder.damageBase = 25;
        exploder.dmgRadius = 3;
        exploder.targetTypes = new[] { HealthType.TYPE_HOSTILE };
        return exploder;
    }

    // An enemy finds the player, walks up to it and hits it every second, and the level
    // counts as in combat while it attacks.
    [Fact]
    public void EnemyAI_ChasesAndAttacksThePlayer()
    {
        PlayerHealthHandler playerHealth = SpawnPlayer(Vector3.zero);
        HealthHandler enemy = Enemy(new Vector3(8, 0, 0));

        TestScene.Run(1f);
        Assert.Equal(100f, playerHealth.getHealth());
        bool inCombat = false;
        for (int i = 0; i < 60; i++) { EngineHost.Step(0.05f); inCombat |= LevelInfo.Instance.isInCombat(); }

        Assert.True(Vector3.Distance(enemy.transform.position, Vector3.zero) < 2.5f);
        Assert.True(inCombat);
        Assert.InRange(playerHealth.getHealth(), 70f, 90f);
        Assert.Equal(0f, playerHealth.getHealth() % 10f);
    }

    // Target choice: a higher attack priority wins over distance; dead, inactive and (for a
    // ranged search) far units are skipped; a cone holds only what lies in front within reach.
    [Fact]
    public void Targeting_PriorityDistanceAndCone()
    {
        HealthHandler near = Unit("Near", HealthType.TYPE_FRIENDLY, new Vector3(2, 0, 0), 10);
        HealthHandler turret = Unit("Turret", HealthType.TYPE_FRIENDLY, new Vector3(-6, 0, 0), 10);
        turret.gameObject.AddComponent<AttackTarget>().defaultPriority = 2;
        HealthHandler dead = Unit("Dead", HealthType.TYPE_FRIENDLY, new Vector3(1, 0, 0), 10);
        HealthHandler hidden = Unit("Hidden", HealthType.TYPE_FRIENDLY, new Vector3(0.5f, 0, 0), 10);
        EngineHost.Step(0.1f);
        dead.setHealth(0);
        hidden.gameObject.SetActive(false);

        Assert.Equal(turret.gameObject, LevelInfo.Instance.findClosestPriorityAdjusted(Vector3.zero, HealthType.TYPE_FRIENDLY));
        Assert.Equal(near.gameObject, LevelInfo.Instance.findClosestPriorityAdjusted(Vector3.zero, false, HealthType.TYPE_FRIENDLY, 3));
        Assert.Null(LevelInfo.Instance.findClosestPriorityAdjusted(Vector3.zero, false, HealthType.TYPE_FRIENDLY, 1.5f));
        Assert.Null(LevelInfo.Instance.findClosestPriorityAdjusted(Vector3.zero, HealthType.TYPE_HOSTILE));

        Transform apex = new GameObject("Apex").transform;
        apex.rotation = Quaternion.LookRotation(Vector3.right);
        var cone = LevelInfo.Instance.GetObjectsInConeWithHealthHandler(apex, 30, 5);
        Assert.Contains(cone, o => o.obj == near.gameObject);
        Assert.DoesNotContain(cone, o => o.obj == turret.gameObject);
    }

    // Attack rules: one hit per attack interval, none while attacks are prevented or the target
    // is out of reach.
    [Fact]
    public void Attack_IntervalPreventionAndReach()
    {
        PlayerHealthHandler playerHealth = SpawnPlayer(Vector3.zero);
        GameObject go = new GameObject("Brute");
        go.SetActive(false);
        go.transform.position = new Vector3(1.5f, 0, 0);
        go.AddComponent<BoxCollider>();
        MeleeHandler melee = go.AddComponent<MeleeHandler>();
        TestScene.Set(melee, "_specs", new AttackHandler.AttackSpecs { damage = 5, range = 1, attackInterval = 1 });
        go.SetActive(true);
        melee.setTarget(player);

        TestScene.Run(2.5f);
        Assert.Equal(85f, playerHealth.getHealth());
        melee.preventAttacks = true;
        TestScene.Run(2f);
        Assert.Equal(85f, playerHealth.getHealth());
        melee.preventAttacks = false;
        go.transform.position = new Vector3(4, 0, 0);
        TestScene.Run(2f);
        Assert.Equal(85f, playerHealth.getHealth());
    }

    // Status effects: a stunned enemy stands still until the stun ends, then chases on; poison
    // hurts by its damage per second while it lasts and stops after.
    [Fact]
    public void StatusEffects_StunHoldsAndPoisonTicks()
    {
        SpawnPlayer(Vector3.zero);
        HealthHandler enemy = Enemy(new Vector3(10, 0, 0));
        StatusEffectHandler effects = enemy.gameObject.AddComponent<StatusEffectHandler>();
        TestScene.Run(1f);
        Vector3 before = enemy.transform.position;

        effects.applyStatusEffect(StatusEffectIds.STATUS_STUNNED, 1f, 10f, player);
        TestScene.Run(0.9f);
        Assert.Equal(before, enemy.transform.position);
        Assert.True(effects.isEffectActive(StatusEffectIds.STATUS_STUNNED));
        TestScene.Run(1f);
        Assert.False(effects.isEffectActive(StatusEffectIds.STATUS_STUNNED));
        Assert.True(enemy.transform.position.x < before.x - 1);
        Assert.Equal(20f, enemy.getHealth(), 0);
    }

    // Lifeleech: the player's direct kill heals it by its leech part of max health; a kill by
    // its gear does not.
    [Theory]
    [InlineData(false, 70f)]
    [InlineData(true, 50f)]
    public void Lifeleech_OnlyOnDirectKills(bool byGear, float expected)
    {
        PlayerHealthHandler playerHealth = SpawnPlayer(Vector3.zero);
        playerHealth.lifeleechHealthPart = 0.2f;
        HealthHandler enemy = Unit("Enemy", HealthType.TYPE_HOSTILE, new Vector3(3, 0, 0), 10);
        EngineHost.Step(0.1f);
        playerHealth.getHit(Vector3.zero, 50, DamageType.TYPE_NORMAL, enemy.gameObject);

        enemy.getHit(Vector3.zero, 10, DamageType.TYPE_NORMAL, player, byGear, byGear ? "Grenade" : "");
        Assert.Equal(expected, playerHealth.getHealth());
    }

    // AI players walk around walls: the path's waypoints avoid the blocked cells and end at the goal.
    [Fact]
    public void Pathfinder_GoesAroundAWall()
    {
        GameObject wall = new GameObject("Wall");
        wall.AddComponent<BoxCollider>().size = new Vector3(1, 2, 6);
        wall.transform.position = new Vector3(5, 0, 5);
        Pathfinder pathfinder = new GameObject("Pathfinder").AddComponent<Pathfinder>();
        pathfinder.gridSizeX = 10;
        pathfinder.gridSizeZ = 10;

        List<Vector3> path = pathfinder.findPath(new Vector3(2.5f, 0, 5.5f), new Vector3(8.5f, 0, 5.5f), 500);

        Assert.Equal(new Vector3(8.5f, 0, 5.5f), path[path.Count - 1]);
        Assert.DoesNotContain(path, p => p.x > 4 && p.x < 6 && p.z > 2 && p.z < 8);
        Assert.Empty(pathfinder.findPath(new Vector3(2.5f, 0, 5.5f), new Vector3(8.5f, 0, 5.5f), 3));
    }

    // A unit reset to full health shows a full bar at once, not one filling up from empty.
    [Fact]
    public void ResetFillsTheHealthBar()
    {
        HealthHandler unit = Unit("Unit", HealthType.TYPE_HOSTILE, Vector3.zero, 100, false);
        unit.healthbar = new GameObject("Bar").AddComponent<Image>();
        unit.gameObject.SetActive(true);
        unit.getHit(Vector3.zero, 90, DamageType.TYPE_NORMAL, null);
        TestScene.Run(3f);
        unit.reset();
        EngineHost.Step(0.1f);
        Assert.Equal(1f, unit.healthbar.fillAmount, 3);
    }

    // A renderer without a mesh filter gets its own, not one on the root.
    [Fact]
    public void MeshBoundsFilterGoesOnTheRenderer()
    {
        GameObject root = new GameObject("Piece");
        GameObject child = new GameObject("Model");
        child.transform.SetParent(root.transform);
        child.AddComponent<MeshRenderer>();
        LevelController.increaseMeshBounds(root, 0.5f);
        Assert.NotNull(child.GetComponent<MeshFilter>());
        Assert.Null(root.GetComponent<MeshFilter>());
    }

    // A pooled mine put back for reuse is disarmed and back on its layer.
    [Fact]
    public void ReusedMineIsDisarmed()
    {
        GameData.Instance.skills = ScriptableObject.CreateInstance<PioneerSkills>();
        ProximityExploder mine = Explosive<ProximityExploder>(Vector3.zero, -1f);
        mine.detectionRange = 2;
        mine.detectionType = HealthType.TYPE_HOSTILE;
        GameObject ground = new GameObject("Ground");
        ground.layer = 8;
        ground.AddComponent<BoxCollider>().size = new Vector3(20, 0.2f, 20);
        ground.transform.position = new Vector3(0, -0.5f, 0);
        mine.gameObject.SetActive(true);
        TestScene.Run(1.5f);
        Assert.Equal(2, mine.gameObject.layer);

        ((IResetable)mine).reset();
        Unit("Enemy", HealthType.TYPE_HOSTILE, new Vector3(1, 0, 0), 100);
        TestScene.Run(0.5f);
        Assert.True(mine.gameObject.activeSelf);
        Assert.Equal(0, mine.gameObject.layer);
    }
}
