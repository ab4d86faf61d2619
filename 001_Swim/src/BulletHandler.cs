/*
 * Drives a single projectile after it is spawned. init records speed, damage, owner and start
 * point, and setTarget aims the bullet through the required MovementHandler. Update retires it by
 * distance travelled when a max range is set, or by lifetime otherwise, and can fade listed
 * materials as it nears the range end. Every physics callback goes into collidedWith, which
 * damages and pushes HealthHandler objects of another health type, triggers hit reactions and
 * effects, and decides whether the bullet is deactivated, passes through or ricochets.
 * ResetAlphaBlendingValues runs before each deactivation, and init sets per-flight state again on
 * each launch.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(MovementHandler))]
public class BulletHandler : MonoBehaviour
{
    /// <summary>
    /// Kind of renderer a fade-out entry points at. PARTICLE_SYSTEM and MESH_RENDERER entries are
    /// faded and restored; SKINNED_MESH_RENDERER entries are left as they are by both.
    /// </summary>
    public enum EFadeOutObjectType
    {
        PARTICLE_SYSTEM,
        MESH_RENDERER,
        SKINNED_MESH_RENDERER,
    };

    [System.Serializable]
    public class FadeOutComponent
    {
        public GameObject FadeOutTarget;
        public EFadeOutObjectType Type;
    };

    /// <summary>
    /// Records which colour property was faded and its colour before fading, so
    /// ResetAlphaBlendingValues can write it back.
    /// </summary>
    [System.Serializable]
    public class OriginalAlphaValue
    {
        public string Parameter;
        public Color Value;
    };

    /// <summary>
    /// Shared by all bullets: the time of the most recent hit that applied force. Any hit less than
    /// timeWithoutForce seconds after it has its BulletForce cut to 1.
    /// </summary>
    public static float          bulletForceTimeStamp = 0;       // hack for bullets to not immediately tip a enemy.
    private const float          timeWithoutForce = 0.5f;

    public SoundIds              hitSound = SoundIds.SOUND_NONE;

    private DamageType           _damageType;    
    /// <summary>
    /// Time.time at init. It is used for the maxLife expiry when no max range is set.
    /// </summary>
    private float                _timestamp;    
    private MovementHandler      _movementHandler;
    private AttackHandler        _owner;

    public HealthType            type;
    public float                 maxLife;
    public bool                  removeOnHit = false;
    public bool                  staticBullet = false;
    public ParticleSystem        hitFxPrefab;
    public bool                  ColorHitFxDependingOnPlanet;
    public PoolIds               effectAfterBulletOnGround = PoolIds.POOLED_UNNASSIGNED;
    public BulletLookConfig      BulletLookConfig;
    public ParticleSystem        RootParticleSystem;
    public ParticleSystem        ChildParticleSystem;
    public Vector3               startScale { get; private set; }
    public bool                  EndOfRangeExplosionEffectEnabled = false;
    public PoolIds               EndOfRangeExplosionEffect = PoolIds.POOLED_SPIDER_XPLO;
    public SoundIds              EndOfRangeExplosionSound = SoundIds.SOUND_NONE;
    public string                overrideSourceType;

    // Should not be visible - only public so it can be serialized by Unity to stick through code changes / reloading.
    [HideInInspector]
    public float                 damage;
    [HideInInspector]
    public float                 BulletForce;

    private Vector3              StartPosition;
    ParticleSystem               _hitFx;
    private BulletHitReaction    _hitReaction;
    public bool                  isDamageFromGear = false;

    public MovementHandler MovementHandler
    {
        get
        {
            return _movementHandler;
        }
    }

    [Tooltip("0 = shoot where target was at the time of shooting, 1 = shoot at the position where target will be if it doesn't change direction. Values between can be used to partially correct targeting (for example, if bullet is very slow)")]
    [Range(0.0f, 1.0f)]
    public float increasePrecision = 0.0f;

    [Header("For static bullet")]
    public float fireRate;
    private float lastFire;
    /// <summary>
    /// Negative by default, which makes Update expire the bullet by maxLife instead of by distance.
    /// It is set through MaxRange.
    /// </summary>
    private float maxRange = -1.0f;

    public float MaxRange
    {
        set 
        {
            maxRange = value;
        }
    }

    /// <summary>
    /// Per-instance flag set by Start once the ground-effect pool has been filled. OnTriggerEnter
    /// spawns ground effects only after that.
    /// </summary>
    bool isPoolCreated = false;

    [Header("End of range alpha fade out")]
    public bool FadeOutOnRangeEnd = false;
    public float FadeOutSpeed = 1f;
    [Range(0.0f, 1.0f)]
    public float FadeOutStartPoint = 0.8f;
    public List<FadeOutComponent> ComponentsToFadeOut;
    /// <summary>
    /// Created on the first fade frame with one slot per ComponentsToFadeOut entry and never
    /// cleared, so the colours captured then are reused by every later reset of this instance.
    /// </summary>
    OriginalAlphaValue[] OriginalAlphaValues;

    private void Awake()
    {
        // The hit effect is a separate, unparented instance. It stays inactive until collidedWith
        // moves it to the impact point and turns it on.
        if (hitFxPrefab)
        {
            _hitFx = GameObject.Instantiate(hitFxPrefab.gameObject).GetComponent<ParticleSystem>();

            _hitFx.gameObject.SetActive(false);
        }

        startScale = transform.localScale;
    }

    void Start()
    {
        if (!isPoolCreated && effectAfterBulletOnGround != PoolIds.POOLED_UNNASSIGNED)
        {
            PoolSpecs poolSpecs = ListConfig<PoolSpecs, PoolIds>.getSpecs(effectAfterBulletOnGround);
            poolSpecs.poolSize = poolSpecs.initialPoolSize;
            ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(poolSpecs);
            isPoolCreated = true;
        }
    }

    /// <summary>
    /// Writes the captured colours back, matched by index to ComponentsToFadeOut. It does nothing
    /// until a fade has captured originals, or when the list length no longer matches. It skips
    /// slots whose target or captured value is null, for example a material that lacked the colour
    /// property during the fade.
    /// </summary>
    private void ResetAlphaBlendingValues()
    {
        if ((OriginalAlphaValues != null) && (OriginalAlphaValues.Count() == ComponentsToFadeOut.Count))
        {
            for (int i = 0; i < ComponentsToFadeOut.Count; i++)
            {
                if ((ComponentsToFadeOut[i].FadeOutTarget != null) && (OriginalAlphaValues[i] != null))
                {
                    switch (ComponentsToFadeOut[i].Type)
                    {
                        case EFadeOutObjectType.PARTICLE_SYSTEM:
                            {
                                ParticleSystemRenderer particles = ComponentsToFadeOut[i].FadeOutTarget.GetComponent<ParticleSystemRenderer>();
                                if (particles != null)
                                {
                                    particles.material.SetColor(OriginalAlphaValues[i].Parameter, OriginalAlphaValues[i].Value);
                                }
                                break;
                            }
                        case EFadeOutObjectType.MESH_RENDERER:
                            {
                                MeshRenderer mesh = ComponentsToFadeOut[i].FadeOutTarget.GetComponent<MeshRenderer>();
                                if (mesh != null)
                                {
                                    mesh.material.SetColor(OriginalAlphaValues[i].Parameter, OriginalAlphaValues[i].Value);
                                }
                                break;
                            }
                        case EFadeOutObjectType.SKINNED_MESH_RENDERER:
                            break;
                    }
                }
            }
        }
    }

    void Update()
    {
        // Straight-line distance from the point recorded in init, not the length of the path
        // flown.
        float traveledDistance = Vector3.Distance(transform.position, StartPosition);

        // With a max range the bullet is retired by distance only and maxLife is ignored; without
        // one, it falls through to the lifetime check below.
        if (maxRange > 0)
        {
            if (traveledDistance >= maxRange)
            {
                if (EndOfRangeExplosionEffectEnabled)
                {
                    GameObject explosion = ListConfig<PoolSpecs, PoolIds>.getFromPool(EndOfRangeExplosionEffect);
                    if (explosion != null)
                    {
                        // Placed 0.2 units above the bullet.
                        explosion.transform.position = transform.position + (Vector3.up * 0.2f);
                    }

                    if (EndOfRangeExplosionSound != SoundIds.SOUND_NONE)
                    {
                        AudioManager.Instance.playSoundAttenuatedForMulti(EndOfRangeExplosionSound, this.transform);
                    }
                }

                ResetAlphaBlendingValues();

                gameObject.SetActive(false);
            }
            else if (gameObject.activeSelf && FadeOutOnRangeEnd && traveledDistance >= FadeOutStartPoint * maxRange)
            {
                bool isOriginalCollected = false;

                // Originals are captured only on the frame the array is created. Later frames
                // subtract from the already faded colour.
                if ((OriginalAlphaValues == null) || (OriginalAlphaValues.Count() == 0))
                {
                    OriginalAlphaValues = new OriginalAlphaValue[ComponentsToFadeOut.Count];
                    isOriginalCollected = true;
                }

                for (int i = 0; i < ComponentsToFadeOut.Count; i++)
                {
                    if (ComponentsToFadeOut[i].FadeOutTarget != null)
                    {
                        switch (ComponentsToFadeOut[i].Type)
                        {
                            case EFadeOutObjectType.PARTICLE_SYSTEM:
                                {
                                    ParticleSystemRenderer particles = ComponentsToFadeOut[i].FadeOutTarget.GetComponent<ParticleSystemRenderer>();
                                    if (particles != null)
                                    {
                                        if (particles.material.HasProperty("_TintColor"))
                                        {
                                            Color color = particles.material.GetColor("_TintColor");

                                            if (isOriginalCollected)
                                            {
                                                OriginalAlphaValues[i] = new OriginalAlphaValue();
                                                OriginalAlphaValues[i].Parameter = "_TintColor";
                                                OriginalAlphaValues[i].Value = color;
                                            }

                                            // Alpha drops by FadeOutSpeed per second. For example,
                                            // a speed of 1 at 60 fps removes about 0.017 per
                                            // frame.
                                            color.a -= FadeOutSpeed * Time.deltaTime;
                                            particles.material.SetColor("_TintColor", color);
                                        }
                                    }
                                    break;
                                }
                            case EFadeOutObjectType.MESH_RENDERER:
                                {
                                    MeshRenderer mesh = ComponentsToFadeOut[i].FadeOutTarget.GetComponent<MeshRenderer>();
                                    if (mesh != null)
                                    {
                                        // _Color is preferred; _TintColor is used only when the
                                        // material lacks _Color.
                                        if (mesh.material.HasProperty("_Color"))
                                        {
                                            Color color = mesh.material.GetColor("_Color");

                                            if (isOriginalCollected)
                                            {
                                                OriginalAlphaValues[i] = new OriginalAlphaValue();
                                                OriginalAlphaValues[i].Parameter = "_Color";
                                                OriginalAlphaValues[i].Value = color;
                                            }

                                            color.a -= FadeOutSpeed * Time.deltaTime;
                                            mesh.material.SetColor("_Color", color);
                                        }
                                        else if (mesh.material.HasProperty("_TintColor"))
                                        {
                                            Color color = mesh.material.GetColor("_TintColor");

                                            if (isOriginalCollected)
                                            {
                                                OriginalAlphaValues[i] = new OriginalAlphaValue();
                                                OriginalAlphaValues[i].Parameter = "_TintColor";
                                                OriginalAlphaValues[i].Value = color;
                                            }

                                            color.a -= FadeOutSpeed * Time.deltaTime;
                                            mesh.material.SetColor("_TintColor", color);
                                        }
                                    }
                                    break;
                                }
                            case EFadeOutObjectType.SKINNED_MESH_RENDERER:
                                break;
                        }
                    }
                }
            }
        }
        else if ((Time.time - _timestamp) > maxLife)
        {
            ResetAlphaBlendingValues();

            gameObject.SetActive(false);
        }

        if (_movementHandler != null && _movementHandler.hasReachedTarget())
        {
            _movementHandler.setTarget(null);
        }
    }

    /// <summary>
    /// Aims at a fixed point and turns the bullet to face it at once.
    /// </summary>
    public void setTarget(Vector3 target)
    {
        _movementHandler.setTarget(target);

        transform.LookAt(target);
    }

    /// <summary>
    /// Sets the object as target first so getTimeToTarget is measured against it. If
    /// increasePrecision is above zero, the object target is replaced by a predicted point.
    /// Example: time to target 2 s and increasePrecision 0.5 give travelTime 1; with a target speed
    /// of 3 along +x, the aim point is 3 units ahead on x. With increasePrecision 0 the object
    /// target is kept.
    /// </summary>
    public void setTarget(GameObject target)
    {
        _movementHandler.setTarget(target);

        if (increasePrecision > 0.0f)
        {
            Vector3 correctedTarget = target.transform.position;

            float travelTime = _movementHandler.getTimeToTarget() * increasePrecision;

            MovementHandler movement = target.GetComponent<MovementHandler>();
            if (movement)
            {
                // Only targets with their own MovementHandler are led; others are aimed at where
                // they stand now.
                Vector3 offset = movement.getDirectionVector() * movement.speed * travelTime;
                correctedTarget += offset;
            }

            setTarget(correctedTarget);
        }
    }

    /// <summary>
    /// Recolours the bullet's particle systems and hit effect for a planet. That is the session
    /// planet by default, or the owning enemy's planet when the owner has an AIHandler whose specs
    /// are found.
    /// </summary>
    void initBulletLook()
    {
        if (BulletLookConfig == null)
        {
            return;
        }

        PlanetIds planetId = GameData.Instance.getSessionPlanet();

        AIHandler ai = _owner ? _owner.GetComponent<AIHandler>() : null;
        if (ai)
        {
            EnemySpecs specs = ListConfig<EnemySpecs, EnemyIds>.getSpecs(ai.enemyId);

            if (specs != null)
            {
                planetId = specs.planet;
            }
        }       

        // First LookConfig whose planetId matches the chosen planet.
        LookConfig config = BulletLookConfig.lookConfigs.Find((LookConfig look) =>
                                                              {
                                                                  return look.planetId == planetId;
                                                              });

        if (RootParticleSystem)
        {
            ParticleSystem.ColorOverLifetimeModule col = RootParticleSystem.colorOverLifetime;
            col.color = config.RootGradient;
        }

        if (ChildParticleSystem)
        {
            ParticleSystem.ColorOverLifetimeModule col = ChildParticleSystem.colorOverLifetime;
            col.color = config.ChildGradient;
        }

        if (_hitFx && ColorHitFxDependingOnPlanet)
        {
            ParticleSystem.MainModule hitFxMain = _hitFx.main;

            // Each system keeps its own start alpha; only the RGB of the colour comes from the
            // config.
            config.HitFxColor.a = hitFxMain.startColor.color.a;

            hitFxMain.startColor = config.HitFxColor;

            for (int i = 0; i < _hitFx.transform.childCount; i++)
            {
                ParticleSystem child = _hitFx.transform.GetChild(i).GetComponent<ParticleSystem>();

                if (child)
                {
                    hitFxMain = child.main;

                    config.HitFxColor.a = hitFxMain.startColor.color.a;

                    hitFxMain.startColor = config.HitFxColor;
                }
            }
        }
    }

    /// <summary>
    /// Must run before setTarget and before expiry is checked, because it fetches the
    /// MovementHandler, stamps the launch time and records StartPosition for range checks. bulletNr
    /// is passed on only when the MovementHandler implements IBulletOfGroup.
    /// </summary>
    public void init(float speed, float bulletForce, float damage, DamageType type, AttackHandler owner, int bulletNr = 0)
    {
        _timestamp = Time.time;
        _movementHandler = GetComponent<MovementHandler>();
        _movementHandler.speed = speed;
        this.damage = damage;
        this.BulletForce = bulletForce;
        // Set again on every launch because collidedWith can upgrade it to critical.
        _damageType = type;
        _owner = owner;        
        _hitReaction = GetComponent<BulletHitReaction>();
        SelfExploder se = GetComponent<SelfExploder>();

        if (se)
        {
            se.assignOwner(_owner.gameObject);
        }

        StartPosition = transform.position;

        initBulletLook();

        if (_movementHandler is IBulletOfGroup)
        {
            IBulletOfGroup _bulletGroup = (IBulletOfGroup)_movementHandler;
            _bulletGroup.SetNumber(bulletNr);
        }
    }

    public virtual DamageType getDmgType()
    {
        return _damageType;
    }

    public virtual GameObject getOwner()
    {
        return (_owner ? _owner.gameObject : null);
    }

    /// <summary>
    /// Hooks for subclasses. Base bullets pass through health objects unless removeOnHit is set,
    /// never ricochet, and deal unmodified damage.
    /// </summary>
    protected virtual bool shouldPenetrate()
    {
        return !removeOnHit;
    }

    protected virtual bool shouldRicochet()
    {
        return false;
    }

    protected virtual float getDmgModifier(GameObject target)
    {
        return 1.0f;
    }

    /// <summary>
    /// Hit handling for every collision and trigger callback. Damage applies only to HealthHandler
    /// objects whose health type differs from the bullet's type. The rest of the method then
    /// decides the hit effect, removal and sound.
    /// </summary>
    protected virtual void collidedWith(GameObject obj)
    {
        bool playSound = true;

        HealthType objType = HealthType.TYPE_NONE;
        HealthHandler hHandler = obj.GetComponent<HealthHandler>();
        if (hHandler)
        {
            objType = hHandler.type;

            if (objType != type)
            {
                _movementHandler.setTarget(null);

                float mod = getDmgModifier(obj);
                // A modifier above 1.1 turns a normal hit into a critical one. For example, a
                // modifier of 1.5 turns a 10-damage normal shot into 15 critical damage.
                if (mod > 1.1f && _damageType == DamageType.TYPE_NORMAL)
                {
                    _damageType = DamageType.TYPE_CRITICAL;
                }

                if (!hHandler.isDead())
                {
                    // Knockback is at least 1. Hits less than 0.5 s after any bullet's last
                    // forceful hit are held at 1: if one hit lands at 10.0 s and another at 10.3
                    // s, the second gets force 1, an impulse of 500 along the bullet's forward.
                    if (BulletForce < 1f)
                    {
                        BulletForce = 1f;
                    }

                    if ((Time.time - BulletHandler.bulletForceTimeStamp) < BulletHandler.timeWithoutForce)
                    {
                        BulletForce = 1;
                    }

                    // The owner never damages itself; a bullet without an owner hits anything of
                    // another type.
                    if (_owner == null || hHandler.gameObject != _owner.gameObject)
                    {

                        hHandler.getHit(transform.forward * BulletForce * 500f, damage * mod, _damageType, (_owner == null ? null : _owner.gameObject), isDamageFromGear, GetSourceID());
                    }

                    // Updated even when the hit on the owner was skipped.
                    BulletHandler.bulletForceTimeStamp = Time.time;

                    // If the target plays its own hit sound, the bullet's hitSound is suppressed.
                    if (hHandler.playBulletHitSound())
                    {
                        playSound = false;
                    }
                }

                // The owner is told of the hit only when a BulletHitReaction is present, and this
                // includes dead targets.
                if (_hitReaction)
                {
                    if (_owner != null)
                    {
                        _owner.enemyHit();
                    }
                    _hitReaction.react(obj.gameObject);
                }
            }
        }
        else if (_hitReaction) // Still give reaction for hitting non-health objects, e.g. energy
        {
            _hitReaction.react(obj.gameObject);
        }

        bool showFx = true;
        bool shouldDestroy = false;

        // Outcome: other bullets and same-type health objects show no effect and leave the bullet
        // alive. Otherwise, a penetrating bullet is removed only by objects without a
        // HealthHandler, and a non-penetrating one by anything.
        if (obj.tag == "Bullet")
        {
            shouldDestroy = false;
            showFx = false;
        }
        else
        {

            if (hHandler && objType == type)
            {
                shouldDestroy = false;
                showFx = false;
            }
            else
            {
                if (shouldPenetrate())
                {
                    if (hHandler == null)
                    {
                        shouldDestroy = true;
                    }
                    else
                    {
                        shouldDestroy = false;
                    }
                }
                else
                {
                    shouldDestroy = true;
                }
            }
        }

        // Setting time to 0 makes the reused effect start again from its beginning.
        if (_hitFx && showFx)
        {
            _hitFx.transform.position = transform.position;

            _hitFx.time = 0;
            _hitFx.gameObject.SetActive(true);
        }

        if (shouldDestroy)
        {
            // A ricocheting bullet stays active and is given a new target instead of being
            // removed.
            if (shouldRicochet())
            {
                GameObject target = null;
                List<ObjectInfo> objects = LevelInfo.Instance.getObjectsInArea(transform.position, 5f);

                // Takes the first hostile in a 5-unit area whose squared distance is above 2
                // (about 1.41 units), which excludes objects right at the impact point.
                for (int i = 0; target == null && i < objects.Count; i++)
                {
                    if (objects[i].healthHandler)
                    {
                        if (objects[i].healthHandler.type == HealthType.TYPE_HOSTILE)
                        {
                            if ((objects[i].obj.transform.position - transform.position).sqrMagnitude > 2f)
                            {
                                target = objects[i].obj;
                            }
                        }
                    }
                }

                if (target)
                {
                    _movementHandler.setTarget(target);
                }
                else
                {
                    // Without a candidate it heads for a point one unit away, turned about the
                    // vertical axis by a random whole number of degrees from -90 up to 89.
                    Vector3 dir = Quaternion.AngleAxis(Random.Range(-90, 90), Vector3.up) * transform.forward;
                    dir = transform.position + dir;
                    _movementHandler.setTarget(dir);
                }
            }
            else
            {
                ResetAlphaBlendingValues();

                gameObject.SetActive(false);
            }
            // The hit sound plays only when the bullet is removed or ricochets.
            if (playSound)
            {
                AudioManager.Instance.playSoundAttenuatedForMulti(hitSound, transform);
            }
        }
    }

    /// <summary>
    /// An override string takes priority. Otherwise it returns the owner's weapon skill id, or an
    /// empty string when there is no owner.
    /// </summary>
    private string GetSourceID()
    {
        if (overrideSourceType != string.Empty)
            return overrideSourceType;

        return _owner == null ? string.Empty : _owner.GetWeaponSkillID();
    }

    void OnTriggerEnter(Collider other)
    {
        collidedWith(other.gameObject);

        // Ground effect. It is skipped for objects named with Player or tagged Enemy or Objective
        // Indicator. It spawns on about one hit in ten (a roll above 9 out of 0 to 10), at the hit
        // object's position with y set to 0, rotated -90 degrees about x.
        if (effectAfterBulletOnGround != PoolIds.POOLED_UNNASSIGNED)
        {
            if (!other.gameObject.name.Contains("Player") &&
                !other.gameObject.tag.Contains("Enemy") &&
                !other.gameObject.tag.Contains("Objective Indicator"))
            {
                Vector3 HitPos = other.gameObject.transform.position;

                HitPos.y = 0f;

                float randomValue = Random.Range(0f, 10f);
                if (randomValue > 9f)
                {
                    if (isPoolCreated)
                    {
                        GameObject obj = ListConfig<PoolSpecs, PoolIds>.getFromPool(effectAfterBulletOnGround);
                        obj.SetActive(true);
                        obj.transform.localPosition = HitPos;
                        obj.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
                    }
                }
            }
        }
    }

    void OnCollisionEnter(Collision other)
    {
        collidedWith(other.gameObject);
    }

    /// <summary>
    /// Static bullets keep hitting while they overlap, at most once every fireRate seconds.
    /// lastFire is shared by all contacts, so fireRate 0.25 gives up to four hits a second in
    /// total.
    /// </summary>
    void OnCollisionStay(Collision other)
    {
        if (staticBullet)
        {
            if (lastFire < Time.time - fireRate)
            {
                lastFire = Time.time;
                collidedWith(other.gameObject);
            }
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (staticBullet)
        {
            if (lastFire < Time.time - fireRate)
            {
                lastFire = Time.time;
                collidedWith(other.gameObject);
            }
        }
    }
}
