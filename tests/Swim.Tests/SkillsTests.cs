using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;
using Xunit;

// Skills, gear and pickups on the game's skills data (Resources/Config/Skills, Lists/SkillSpecs.json),
// and the cardsOff console command.
public class SkillsTests : GameDataTest
{
    PioneerSkills skills;
    GameObject player;

    // What the first scene holds (the player's data with the skills asset, the audio manager) and a level
    // (its Start, which builds the level, left out) whose player carries health, skills, movement and a weapon.
    void Level()
    {
        GameData data = new GameObject("GameCore").AddComponent<GameData>();
        data.skills = skills = Resources.Load<PioneerSkills>("Config/Skills/PioneerSkills");
        new GameObject("AudioManager").AddComponent<AudioManager>().AudioMixerRef = new AudioMixer();

        GameObject level = new GameObject("Level");
        level.SetActive(false);
        LevelController controller = level.AddComponent<LevelController>();
        controller.enabled = false;
        level.AddComponent<LevelInfo>();
        controller.mainCamera = new GameObject("MainCamera").AddComponent<Camera>();
        controller.mainCamera.gameObject.AddComponent<CameraFollow>();
        player = controller.player = Unit("Player", HealthType.TYPE_FRIENDLY, Vector3.zero);
        player.AddComponent<PlayerSkillsData>();
        player.AddComponent<ThirdPersonCharacter>();
        player.AddComponent<TapToMove>().speed = 3f;
        player.AddComponent<AttackHandler>();
        player.AddComponent<PlayerShootingHandler>();
        level.SetActive(true);
        player.SetActive(true);
        controller.registerPlayer(player);
    }

    static GameObject Unit(string name, HealthType type, Vector3 position)
    {
        GameObject unit = new GameObject(name);
        unit.SetActive(false);
        unit.transform.position = position;
        HealthHandler health = type == HealthType.TYPE_FRIENDLY ? unit.AddComponent<PlayerHealthHandler>() : unit.AddComponent<HealthHandler>();
        health.type = type;
        health.healthBase = 100;
        health.healthScalesInMultiplayer = false;
        unit.AddComponent<CapsuleCollider>().radius = 0.5f;
        unit.SetActive(true);
        return unit;
    }

    static T Get<T>(object target, string field)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new System.MissingFieldException(target.GetType().Name, field);
    }

    Skill SkillById(string id) { return skills.SkillsDictionary[id]; }

    // The item a slot deploys (a weapon crate, dropped from orbit or not) and the beacon that marks the drop,
    // as the level's prefabs; then the level's pools.
    static void ItemPrefabs(SkillIds id, bool dropFromOrbit)
    {
        GameObject crate = EngineHost.CreatePrefab("WeaponCrate");
        EquipWeapon equip = crate.AddComponent<EquipWeapon>();
        equip.weaponId = WeaponIds.WEAPON_PLAYER_SHOTGUN;
        equip.dropFromOrbit = dropFromOrbit;
        EngineHost.SetResource("Prefabs/Skills/" + id, crate);
        GameObject beacon = EngineHost.CreatePrefab("ItemBeacon");
        beacon.AddComponent<ItemBeacon>();
        EngineHost.SetResource("Prefabs/Pooled/POOLED_ITEM_BEACON", beacon);
        ListConfig<SkillSpecs, SkillIds>.createPools(null);
        ListConfig<PoolSpecs, PoolIds>.createPools(null);
    }

    // A skill button of the HUD, given its item as LevelController.populatePlayerSkills does.
    SkillSlot Slot(SkillIds id)
    {
        GameObject button = new GameObject("SkillButton");
        button.AddComponent<Button>();
        SkillSlot slot = button.AddComponent<SkillSlot>();
        slot.cooldownBase = new GameObject("CooldownBase");
        slot.cooldownBase.SetActive(false);
        slot.playerHealthHandler = player.GetComponent<HealthHandler>();
        slot.init(ListConfig<SkillSpecs, SkillIds>.getSpecs(id), player);
        EngineHost.Step(0.05f);
        return slot;
    }

    static WeaponIds Weapon(GameObject unit)
    {
        WeaponSpecs weapon = Get<WeaponSpecs>(unit.GetComponent<PlayerShootingHandler>(), "_activeWeapon");
        return weapon == null ? WeaponIds.WEAPON_PLAYER_DEFAULT : weapon.id;
    }

    #region skill slots

    // A tap drops the item from orbit: a beacon marks the spot, the item falls from 100 up after the
    // activation time, lands on the spot and acts (here: the player's weapon is swapped); the cooldown starts.
    [Fact]
    public void SkillSlotDropsTheItemFromOrbitOntoTheSpotAndStartsTheCooldown()
    {
        Level();
        ItemPrefabs(SkillIds.PLAYER_SKILL_AIR_STRIKE, true);
        SkillSlot slot = Slot(SkillIds.PLAYER_SKILL_AIR_STRIKE);
        player.transform.position = new Vector3(5, 0, 5);

        slot.GetComponent<Button>().onClick.AddListener(slot.activated);
        slot.GetComponent<Button>().onClick.Invoke();
        ItemBeacon beacon = Object.FindObjectOfType<ItemBeacon>();
        Assert.True(beacon.gameObject.activeSelf);
        Assert.True(slot.isInCooldown());

        TestScene.Run(1.55f);                                       // activation time 1.5 s
        EquipWeapon crate = Object.FindObjectOfType<EquipWeapon>();
        Assert.True(crate.transform.position.y > 50f);              // falling
        Assert.False(beacon.gameObject.activeSelf);
        Assert.Equal(WeaponIds.WEAPON_PLAYER_DEFAULT, Weapon(player));

        TestScene.Run(0.6f);
        Assert.Equal(Vector3.zero, crate.transform.position);        // the crate's spot
        Assert.Equal(WeaponIds.WEAPON_PLAYER_SHOTGUN, Weapon(player));
        Assert.True(slot.cooldownBase.activeSelf);
    }

    #endregion

    #region gear

    // The charge: the player dashes ahead in god mode with tap movement and attacks off, hits each hostile
    // it passes once for the skill's damage, and gets control back after the skill's charging time.
    [Fact]
    public void ChargeDashesHitsEachHostileOnceAndGivesControlBack()
    {
        Level();
        GameObject enemy = Unit("Enemy", HealthType.TYPE_HOSTILE, new Vector3(0, 0, 2));
        GameObject chargeObject = new GameObject("Charge");
        chargeObject.SetActive(false);
        ChargeSkill charge = chargeObject.AddComponent<ChargeSkill>();
        charge.chargingSpeed = 1f;
        charge.chargeRadius = 1f;
        charge.punchTargetTypes = new[] { HealthType.TYPE_HOSTILE };
        charge.chargeParticlePrefab = EngineHost.CreatePrefab("ChargeParticles");
        EngineHost.Step(0.05f);

        charge.setOwner(player);
        chargeObject.SetActive(true);
        charge.activate(-1f);
        Assert.False(player.GetComponent<TapToMove>().enabled);
        Assert.True(player.GetComponent<AttackHandler>().preventAttacks);
        Assert.True(player.GetComponent<HealthHandler>().isGodModeActive());

        TestScene.Run(0.5f);
        Assert.True(player.transform.position.z > 2f);
        Assert.Equal(70f, enemy.GetComponent<HealthHandler>().getHealth());   // 30 once, not per frame

        TestScene.Run(0.3f);                                               // charging time 0.6 s
        Assert.False(chargeObject.activeSelf);
        Assert.True(player.GetComponent<TapToMove>().enabled);
        Assert.False(player.GetComponent<AttackHandler>().preventAttacks);
        Assert.False(player.GetComponent<HealthHandler>().isGodModeActive());
    }

    // The weapon crate swaps the player's weapon; when it ends the default weapon is back.
    [Fact]
    public void EquipWeaponSwapsThePlayersWeaponAndRestoresTheDefault()
    {
        Level();
        EquipWeapon equip = new GameObject("Crate").AddComponent<EquipWeapon>();
        equip.weaponId = WeaponIds.WEAPON_PLAYER_LASER_GUN;
        equip.activate(-1f);
        Assert.Equal(WeaponIds.WEAPON_PLAYER_LASER_GUN, Weapon(player));
        Assert.False(equip.gameObject.activeSelf);
        equip.deactivate();
        Assert.Equal(WeaponIds.WEAPON_PLAYER_DEFAULT, Weapon(player));
    }

    // The space hammer hits every hostile within the skill's radius for the skill's damage and shakes the
    // camera; the owner and farther hostiles are spared.
    [Fact]
    public void HammerHitsHostilesWithinTheSkillRadius()
    {
        Level();
        GameObject near = Unit("Near", HealthType.TYPE_HOSTILE, new Vector3(3, 0, 0));
        GameObject far = Unit("Far", HealthType.TYPE_HOSTILE, new Vector3(6, 0, 0));
        GameObject hammerObject = new GameObject("Hammer");
        hammerObject.SetActive(false);
        HammerHit hammer = hammerObject.AddComponent<HammerHit>();
        hammer.HammerSkillReference = SkillById("GEAR_SPACE_HAMMER");
        hammer.Owner = player;
        hammerObject.SetActive(true);

        Assert.Equal(50f, near.GetComponent<HealthHandler>().getHealth());
        Assert.Equal(100f, far.GetComponent<HealthHandler>().getHealth());
        Assert.Equal(100f, player.GetComponent<HealthHandler>().getHealth());
        Assert.Equal(0.4f, LevelController.Instance.mainCamera.GetComponent<CameraFollow>().shakeTime);
    }

    // A homing missile patrols, locks on the nearest hostile, hits it for the skill's damage and is spent.
    [Fact]
    public void HomingMissileLocksOnAHostileAndHitsIt()
    {
        Level();
        GameObject enemy = Unit("Enemy", HealthType.TYPE_HOSTILE, new Vector3(0, 0.5f, 4));
        EngineHost.Step(0.05f);
        GameObject missileObject = new GameObject("Missile");
        missileObject.SetActive(false);
        missileObject.AddComponent<PlayerSpawned>().owner = player;
        missileObject.AddComponent<CapsuleCollider>().isTrigger = true;
        HomingMissileAI missile = missileObject.AddComponent<HomingMissileAI>();
        missile.DamageUpgrade = SkillById("GEAR_HOMING_MISSILES");
        GameObject fx = EngineHost.CreatePrefab("HitFx");
        fx.AddComponent<ParticleSystem>();
        missile.HitFxPrefab = fx;
        missileObject.SetActive(true);

        TestScene.Run(6f, 0.02f);
        Assert.Equal(80f, enemy.GetComponent<HealthHandler>().getHealth());
        Assert.False(missileObject.activeSelf);
    }

    // The assistant drone pulls a coin near it in (the coin is credited) and hunts coins; with none about
    // it hovers 3-4 units from its owner.
    [Fact]
    public void AssistantDroneHuntsCoinsElseHoversByItsOwner()
    {
        Level();
        GameObject drone = Drone();
        Assert.Equal(3f, drone.GetComponent<TargetChaseHandler>().minDistance);

        GameObject coin = Coin(drone.transform.position + new Vector3(2, 0, 0), 5);
        TestScene.Run(2.5f);
        Assert.False(coin.activeSelf);
        Assert.Equal(5, Collected(GameCurrency.COINS));
    }

    GameObject Drone()
    {
        GameObject drone = new GameObject("Drone");
        drone.SetActive(false);
        drone.transform.position = new Vector3(20, 0, 0);
        drone.AddComponent<PlayerSpawned>().owner = player;
        drone.AddComponent<TargetChaseHandler>();
        drone.AddComponent<CapsuleCollider>().radius = 0.5f;
        AssistantDroneAI ai = drone.AddComponent<AssistantDroneAI>();
        ai.DroneSkill = SkillById("GEAR_ASSISTANT_DRONE");
        ai.ModelTransform = new GameObject("Model").transform;
        drone.SetActive(true);
        return drone;
    }

    // The energy turret's TurretAI finds a hostile within range and the turret fires its beam: the beam
    // shows, clipped where its sphere cast meets the hostile (5 units, 1.25 more into a unit with health),
    // its shot and loop sounds play, and each attack (0.5 s) hits for its damage. With no hostile in range
    // the beam goes and the loop stops.
    [Fact]
    public void EnergyTurretFiresItsBeamAtAHostileInRange()
    {
        Level();
        GameObject enemy = Unit("Enemy", HealthType.TYPE_HOSTILE, new Vector3(5, 0, 5));
        GameObject turret = new GameObject("EnergyTurret");
        turret.SetActive(false);
        turret.transform.position = new Vector3(5, 0, 0);
        GameObject beam = new GameObject("Beam");
        beam.transform.SetParent(turret.transform, false);
        beam.AddComponent<ParticleSystemRenderer>().material = new Material();
        EnergyTurretShootingHandler gun = turret.AddComponent<EnergyTurretShootingHandler>();
        gun.particleSystem = beam.AddComponent<ParticleSystem>();
        gun.shootingEffect = beam;
        gun.bulletSpawns = new[] { turret.transform };
        gun.EnergyTurretShot = SoundIds.SOUND_EXPLOSION;
        foreach (AudioClip clip in ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_EXPLOSION).sounds) clip.length = 1f;
        AudioSource loop = gun.LoopedEnergySoundAudioSourceRef = turret.AddComponent<AudioSource>();
        loop.clip = new AudioClip();
        loop.loop = true;
        TestScene.Set(gun, "_specs", new AttackHandler.AttackSpecs { damage = 10, range = 6, attackInterval = 0.5f });
        TestScene.Set(gun, "_contactDelay", 0.5f);
        turret.AddComponent<TurretAI>();
        turret.SetActive(true);

        TestScene.Run(0.3f);
        Assert.Same(enemy, gun.getTarget());
        Assert.True(gun.isFiring() && beam.activeSelf);
        Assert.Equal(6.25f, Get<float>(gun, "_particleClipDistance"), 3);
        Assert.Contains(ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_EXPLOSION).sources, a => a.isPlaying);
        Assert.True(loop.isPlaying);

        TestScene.Run(1f);
        Assert.Equal(80f, enemy.GetComponent<HealthHandler>().getHealth());

        enemy.transform.position = new Vector3(5, 0, 20);
        TestScene.Run(0.6f);
        Assert.False(gun.isFiring() || beam.activeSelf || loop.isPlaying);
    }

    // The orbital strike: as its ring shrinks to 0.5 the shot shows 0.35 s before the explosion, which
    // shakes the camera and plays its sound.
    [Fact]
    public void OrbitalStrikeFiresWhenItsRingClosesIn()
    {
        Level();
        VFX_laserBeamSize strike = Strike();
        strike.setRadiusOfEffect(3f, 1f);
        TestScene.Run(1f);
        Assert.False(strike.explosion.gameObject.activeSelf);

        strike.setRadiusOfEffect(0.5f, 1f);
        TestScene.Run(0.7f);
        Assert.True(strike.shootEffect.gameObject.activeSelf);
        Assert.False(strike.explosion.gameObject.activeSelf);
        TestScene.Run(0.35f);
        Assert.True(strike.explosion.gameObject.activeSelf);
        Assert.Equal(0.1f, CameraMain.main.GetComponent<CameraFollow>().shakeTime);
    }

    VFX_laserBeamSize Strike()
    {
        GameObject camera = new GameObject("StrikeCamera");
        camera.AddComponent<CameraMain>();
        camera.AddComponent<CameraFollow>();
        GameObject strikeObject = new GameObject("Strike");
        strikeObject.SetActive(false);
        VFX_laserBeamSize strike = strikeObject.AddComponent<VFX_laserBeamSize>();
        foreach (string part in new[] { "laserBeamEffect", "shootEffect", "burnGround", "spikes", "impact", "impactSmall", "explosion" })
        {
            GameObject effect = new GameObject(part);
            effect.SetActive(false);
            effect.transform.SetParent(strikeObject.transform, false);
            TestScene.Set(strike, part, effect.AddComponent<ParticleSystem>());
        }
        strikeObject.SetActive(true);
        return strike;
    }

    // The nearest spider within that distance of the player in the running mission, or null.
    static HealthHandler Spider(float within)
    {
        GameObject spider = LevelInfo.Instance.findClosestPriorityAdjusted(LevelController.Instance.player.transform.position, false, HealthType.TYPE_HOSTILE, within);
        return spider == null ? null : spider.GetComponent<HealthHandler>();
    }

    // The air strike in the save's first gear slot, mission 1 by play (the intro skipped): tapped with a spider at the
    // player, its button drops it beside that spider (beacon, cooldown) and its blast kills it; off cooldown, with no
    // spider within its 12, it drops beside the player.
    [Fact]
    public void AirStrikeDropsBesideTheNearestSpiderOrThePlayer()
    {
        Random.InitState(1);
        PlayGame(0, SkillIds.PLAYER_SKILL_AIR_STRIKE);
        TestScene.SkipIntro();
        GameObject player = LevelController.Instance.player;
        Button button = GameObject.Find("SkillButton0").GetComponent<Button>();
        HealthHandler spider = null;
        for (int i = 0; i < 400 && (spider = Spider(1.5f)) == null; i++) EngineHost.Step(0.05f);
        button.onClick.Invoke();
        Assert.True(button.GetComponent<SkillSlot>().isInCooldown());
        Assert.InRange(Vector3.Distance(Object.FindObjectOfType<ItemBeacon>().transform.position, spider.transform.position), 2f, 3f);
        TestScene.Run(3f);
        Assert.True(GameData.Instance.getSessionKillCount() > 0);      // the player has not fired

        Vector3 away = new Vector3(0f, 0f, -12f);                      // off the capture area, which would end the mission
        TestScene.Walk(away);
        TestScene.Fight(23f, away);
        for (int i = 0; i < 400 && Spider(12f) != null; i++) TestScene.Fight(0.05f, away);
        button.onClick.Invoke();
        Vector3 spot = Object.FindObjectOfType<ItemBeacon>().transform.position;
        Assert.InRange(Vector3.Distance(spot, player.transform.position), 2f, 3f);
        TestScene.Run(3f);
        Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), blast => blast.name.Contains("POOLED_GROUND_EXPLOSION") && Vector3.Distance(blast.transform.position, spot) < 0.5f);
    }

    // The drone in the save's first gear slot, mission 1 by play: deployed with a spider at the player, who holds fire,
    // its shots fly from it to that spider and kill it.
    [Fact]
    public void DroneShootsTheSpiderWithinItsRange()
    {
        Random.InitState(1);
        PlayGame(0, SkillIds.PLAYER_SKILL_ASSISTANT_DRONE);
        TestScene.SkipIntro();
        HealthHandler spider = null;
        for (int i = 0; i < 400 && (spider = Spider(1.5f)) == null; i++) EngineHost.Step(0.05f);
        GameObject.Find("SkillButton0").GetComponent<Button>().onClick.Invoke();
        float flight = 0f;
        for (int i = 0; i < 60; i++)
        {
            EngineHost.Step(0.05f);
            AssistantDroneAI drone = Object.FindObjectOfType<AssistantDroneAI>();
            foreach (BulletHandler shot in Object.FindObjectsOfType<BulletHandler>()) flight = Mathf.Max(flight, Vector3.Distance(shot.transform.position, drone.transform.position));
        }
        Assert.True(flight > 1f);                                   // past the drone's body and over the ground
        Assert.True(GameData.Instance.getSessionKillCount() > 0);
    }

    #endregion

    #region pickups

    GameObject Coin(Vector3 position, int amount)
    {
        GameObject floater = EngineHost.CreatePrefab("Floater");
        floater.AddComponent<TextFloatFade>().text = floater.AddComponent<Text>();
        EngineHost.SetResource("Prefabs/Pooled/POOLED_CANVAS_FLOATER_TEXT", floater);
        ListConfig<PoolSpecs, PoolIds>.createPools(null);
        GameObject coin = new GameObject("Coin");
        coin.SetActive(false);
        coin.transform.position = position;
        coin.AddComponent<CapsuleCollider>().radius = 0.5f;
        CollectibleHandler collectible = coin.AddComponent<CollectibleHandler>();
        collectible.currencyAmount = amount;
        collectible.currencyType = GameCurrency.COINS;
        coin.SetActive(true);
        return coin;
    }

    static int Collected(GameCurrency currency)
    {
        int total = 0;
        foreach (var entry in Get<Dictionary<KeyValuePair<GameCurrency, CoinsSources>, int>>(GameData.Instance, "_sessionCollectibles"))
            if (entry.Key.Key == currency) total += entry.Value;
        return total;
    }

    // A coin within 3 units of a player flies to it once armed (1 s) and is credited with a "+N" floater.
    [Fact]
    public void CoinFliesToANearbyPlayerAndIsCredited()
    {
        Level();
        GameObject coin = Coin(new Vector3(2.5f, 0, 0), 10);
        TestScene.Run(0.9f);
        Assert.True(coin.activeSelf);
        TestScene.Run(0.5f);
        Assert.False(coin.activeSelf);
        Assert.Equal(10, Collected(GameCurrency.COINS));
        Assert.Equal("COINS_DROP +10", Object.FindObjectOfType<TextFloatFade>().text.text);
    }

    // A speed power-up: the collector moves 1.33 times as fast for 15 s; the item hides and comes back at
    // its place after its respawn time.
    [Fact]
    public void SpeedPowerUpBoostsTheCollectorAndRespawns()
    {
        Level();
        GameObject item = new GameObject("SpeedItem");
        item.SetActive(false);
        item.transform.position = new Vector3(1, 0, 0);
        item.AddComponent<CapsuleCollider>().radius = 0.5f;
        item.AddComponent<ItemSpeed>();
        item.SetActive(true);

        TestScene.Run(1.5f);
        Assert.False(item.activeSelf);
        TapToMove move = player.GetComponent<TapToMove>();
        Assert.Equal(1.33f, move.getMovementSpeedModifier(), 3);
        move.setTarget(new Vector3(0, 0, 100));
        Vector3 before = player.transform.position;
        EngineHost.Step(0.1f);
        Assert.Equal(3f * 1.33f * 0.1f, (player.transform.position - before).magnitude, 3);

        TestScene.Run(15f);
        Assert.Equal(1f, move.getMovementSpeedModifier(), 3);
        Assert.True(item.activeSelf);
        Assert.Equal(1f, item.transform.position.x, 3);
    }


    // The other power-ups, each collected as the game does (the item drifts to the player and is
    // collected): health gives back 33% of max health; damage triples the player's attack for 15 s;
    // cooldown reset frees every skill slot of the level.
    [Fact]
    public void HealthDamageAndCooldownPowerUpsActOnTheCollector()
    {
        Level();
        ItemPrefabs(SkillIds.PLAYER_SKILL_AIR_STRIKE, false);
        SkillSlot[] slots = { Slot(SkillIds.PLAYER_SKILL_AIR_STRIKE), Slot(SkillIds.PLAYER_SKILL_AIR_STRIKE) };
        TestScene.Set(LevelController.Instance, "_skillSlots", slots);
        foreach (SkillSlot slot in slots) slot.activated();
        Assert.True(slots[0].isInCooldown() && slots[1].isInCooldown());
        HealthHandler health = player.GetComponent<HealthHandler>();
        health.setHealth(50);

        PowerUp<ItemHealth>(new Vector3(1, 0, 0));
        PowerUp<ItemDamage>(new Vector3(-1, 0, 0));
        PowerUp<ItemCooldownReset>(new Vector3(0, 0, 1));
        TestScene.Run(1.5f);
        Assert.Equal(83f, health.getHealth(), 3);
        Assert.Equal(3f, player.GetComponent<AttackHandler>().dmgModifier, 3);
        Assert.False(slots[0].isInCooldown() || slots[1].isInCooldown());

        player.transform.position = new Vector3(0, 0, -50);           // away from the items as they respawn
        TestScene.Run(15f);
        Assert.Equal(1f, player.GetComponent<AttackHandler>().dmgModifier, 3);
    }

    static void PowerUp<T>(Vector3 position) where T : RespawnableItem
    {
        GameObject item = new GameObject(typeof(T).Name);
        item.SetActive(false);
        item.transform.position = position;
        item.AddComponent<CapsuleCollider>().radius = 0.5f;
        item.AddComponent<T>();
        item.SetActive(true);
    }
    #endregion

    #region cardsOff

    // cardsOff at the start makes card offers from the skills data: each offer gives three upgradeable
    // cards ("id count", the count by the card's rarity and level) and bonus coins.
    [Fact]
    public void CardsOffMakesOffersOfThreeCardsAndCoins()
    {
        EngineHost.RethrowExceptions = false;
        Program.CreateFirstScene();
        EngineHost.Step(0f);
        EngineHost.RethrowExceptions = true;
        UnityEngine.Random.InitState(3);
        ConsoleCommandManager.RunConsoleCommand("cardsOff 20");

        var generator = Get<ShopCardsBundleOfferGenerator>(ShopOffersManager.Instance, "shopCardsBundleOfferGenerator");
        ShopOffer offer = generator.GenerateCardsBundleOffer();
        Assert.Equal(4, offer.ShopItems.Count);
        var ids = new HashSet<string>();
        for (int i = 0; i < 3; i++)
        {
            string[] card = offer.ShopItems[i].SkillCards[0].Split(' ');
            Assert.True(GameData.Instance.getSkills().SkillsDictionary.ContainsKey(card[0]));
            Assert.Equal("5", card[1]);                              // level 0: the first of "5,10,..."
            ids.Add(card[0]);
        }
        Assert.Equal(3, ids.Count);
        Assert.True(offer.ShopItems[3].CoinsAmount >= 1000);
    }

    #endregion

    #region rules

    // The cooldown is the item's, less the class passive's percentage (air strike 25 s, standard class 10%).
    [Fact]
    public void CooldownIsShortenedByTheClassPassive()
    {
        Level();
        ItemPrefabs(SkillIds.PLAYER_SKILL_AIR_STRIKE, true);
        Assert.Equal(22.5f, Slot(SkillIds.PLAYER_SKILL_AIR_STRIKE).getCooldownTime(), 3);
    }

    // Charges: two minefields may stand at once, uses 3 s apart; with both out the button is off until the
    // first one's cooldown (20 s less 10%) frees its charge.
    [Fact]
    public void ChargesAreSpacedAndFreedByTheirCooldown()
    {
        Level();
        ItemPrefabs(SkillIds.PLAYER_SKILL_FRAG_MINEFIELD, false);
        SkillSlot slot = Slot(SkillIds.PLAYER_SKILL_FRAG_MINEFIELD);
        Button button = slot.GetComponent<Button>();

        slot.activated();
        TestScene.Run(1f);
        slot.activated();                       // within 3 s: refused
        Assert.Equal(1, slot.getInstanceCount());
        TestScene.Run(2.1f);
        slot.activated();
        Assert.Equal(2, slot.getInstanceCount());
        EngineHost.Step(0.05f);
        Assert.False(button.interactable);

        TestScene.Run(15f);                      // the first use was 18.15 s ago
        Assert.Equal(1, slot.getInstanceCount());
        Assert.True(button.interactable);
    }

    // A drop spot over an obstacle is refused: nothing drops and no cooldown or charge is spent.
    [Fact]
    public void DropOverAnObstacleIsRefused()
    {
        Level();
        ItemPrefabs(SkillIds.PLAYER_SKILL_AIR_STRIKE, true);
        SkillSlot slot = Slot(SkillIds.PLAYER_SKILL_AIR_STRIKE);
        player.transform.position = new Vector3(5, 0, 5);
        new GameObject("Rock").AddComponent<BoxCollider>().size = Vector3.one;

        slot.activated();
        Assert.False(slot.isInCooldown());
        Assert.Equal(0, slot.getInstanceCount());
        Assert.Null(Object.FindObjectOfType<ItemBeacon>());
    }

    // A ghost carries the skills and levels it was generated with, not the player's.
    [Fact]
    public void GhostSkillValuesComeFromItsOwnLevels()
    {
        Level();
        SessionPlayerGhostData ghost = new SessionPlayerGhostData("Bot", 10, EPlayerClassType.PLAYER_CLASS_HEAVY, WeaponIds.WEAPON_PLAYER_DEFAULT, 1);
        ghost.index = 0;
        ghost.ghostSkills.Add(new GhostSkill("GEAR_GRENADE", 3));
        GameData.Instance.addSessionGhost(ghost);
        PlayerSkillsData.playerID = 0;
        PlayerSkillsData data = new GameObject("Ghost").AddComponent<PlayerSkillsData>();
        PlayerSkillsData.playerID = -1;

        Assert.True(data.HaveSkill("GEAR_GRENADE"));
        Assert.False(data.HaveSkill("GEAR_FRAG_MINEFIELD"));
        Assert.Equal(70f, data.getSkillValue("GEAR_GRENADE", 0, skills.DamageIncreaseUpgrade));
        Assert.Equal(80f, data.getSkillValue("GEAR_GRENADE", 5, skills.DamageIncreaseUpgrade));   // clamped
        Assert.Equal("CLASS_HEAVY", data.GetPlayerClassSkill().Id);
        Assert.Equal(40f, player.GetComponent<PlayerSkillsData>().getSkillValue("GEAR_GRENADE", 0, skills.DamageIncreaseUpgrade));
    }

    // A coin entering the drone's reach between its 1 s ticks is chased at once.
    [Fact]
    public void DroneChasesANewCoinAtOnce()
    {
        Level();
        GameObject drone = Drone();
        TestScene.Run(0.2f);
        Coin(drone.transform.position + new Vector3(2, 0, 0), 1);
        EngineHost.Step(0.05f);
        Assert.Equal(0.5f, drone.GetComponent<TargetChaseHandler>().minDistance);
    }

    // With the only free coin far away, nothing is collected close to the drone.
    [Fact]
    public void NoCollectibleCloseToAnObjectIsReportedAsNone()
    {
        Level();
        Coin(new Vector3(50, 0, 0), 1);
        Assert.False(CollectibleHandler.CollectCollectiblesCloseToObject(player));
    }

    // A pooled strike reused within 1 s of its last explosion fires again.
    [Fact]
    public void StrikeReusedWithinASecondFiresAgain()
    {
        Level();
        VFX_laserBeamSize strike = Strike();
        strike.setRadiusOfEffect(0.5f, 0.5f);
        TestScene.Run(0.6f);
        strike.reset();
        strike.gameObject.SetActive(false);
        strike.gameObject.SetActive(true);
        strike.setRadiusOfEffect(0.5f, 0.5f);
        TestScene.Run(0.6f);
        Assert.True(strike.explosion.gameObject.activeSelf);
    }

    #endregion
}
