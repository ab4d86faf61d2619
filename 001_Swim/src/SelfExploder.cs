/*
 * Explodes a projectile or placed object, damaging everything of the listed health types within
 * its radius except its owner and applying a status effect. Start caches components, resets
 * per-use state, computes damage values once in init and registers the explosion effect pool.
 * assignOwner later swaps in the owner's skill-scaled damage, radius and duration. Update draws
 * the growing rings, plays ticks that speed up after the first collision, and explodes once
 * lifeTime has passed or the health handler reports death, but only while active. explode runs
 * once per activation and ends by deactivating the GameObject; reset restores the per-use state.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelfExploder : BulletHitReaction, IResetable
{
    // General
    [Tooltip("If enabled, also add a HealthHandler")]
    public bool explodeOnDeath;
    public bool explodeOnCollision;
    [Tooltip("If enabled, lifeTime will start after we collide")]
    public bool triggerOnCollision;
    public float lifeTime;

    // Damage
    [HideInInspector]
    public float dmg;
    /// <summary>
    /// Multiplied once by the difficulty multiplier in init when damageScalesWithDifficulty is set;
    /// the value actually used when exploding is dmg.
    /// </summary>
    public float damageBase;
    public bool damageScalesWithDifficulty;

    [Tooltip("Added if wee want to scale the range of looking for targets to apply damage but not scale the visuals")]
    public float dmgRadiusScalerForLookingForTargets = 1.0f;

    [Tooltip("If damage is done to TYPE_FRIENDLY, this will adjust how much damage is reduced.")]
    [Range(0f, 1f)]
    public float friendlyFireReduction;
    /// <summary>
    /// Overwritten by RecalculateDmg with the skill-adjusted radius, while init keeps the inspector
    /// value in _baseDmgRadius.
    /// </summary>
    public float dmgRadius;
    [Tooltip("<= 0 to disable, normal strength is ~1")]
    public float cameraShakeStrength;
    public bool drawAtTarget;
    public bool drawLifeWarning;
    public HealthType[] targetTypes;

    // Effects
    [Tooltip("If true, effect will be scaled (scale = radius x 2)")]
    public bool scaleExplodeEffect;
    public PoolIds explodeEffect;
    public SoundIds soundEffect;
    public StatusEffectIds effect;
	public StatusEffectIds multiEffectOverride = StatusEffectIds.STATUS_NONE;
    /// <summary>
    /// Like dmgRadius, this is replaced by the skill-adjusted value, while _baseEffectDuration
    /// keeps the original.
    /// </summary>
    public float effectDuration;
    [HideInInspector]
    public float effectDps;
    public float dpsBase;
    public bool dpsScalesWithDifficulty;
    public LineRenderer lifeLineRenderer;

    // Skill Overrides
    public Skill damageSkill;
    public Skill radiusSkill;
    public Skill effectDurationSkill;
	public bool isDamageFromGear;
	public string sourceId = string.Empty;
	public string gearSwrveUID = string.Empty;

    // private
    private PlayerSkillsData _skillsData;
    protected HealthHandler _healthHandler;
    protected MovementHandler _movementHandler;
    /// <summary>
    /// Set by explode and cleared by reset, so damage is dealt once per activation even if both
    /// Update and a collision call explode.
    /// </summary>
    protected bool _hasExploded = false;
    protected float _lifeStart;
    /// <summary>
    /// Stays false until the first collision when triggerOnCollision is set; while it is false, the
    /// life timer can't cause an explosion.
    /// </summary>
    protected bool _isActive;
    protected GameObject _owner;
    private LineRenderer _lineRenderer;
    private float _lineRadius;
    private float _baseDmg;
    private float _baseDmgRadius;
    private float _baseEffectDuration;
    private bool _initDone = false;

    public SoundIds OnCollisionSoundId = SoundIds.SOUND_NONE;
    private bool OnCollisionSoundWasPlayed = false;
    public bool CollisionSoundPlayerOnFirstCollisionOnly = true;
    public SoundIds PreBlowUpTickingSound = SoundIds.SOUND_NONE;
    /// <summary>
    /// 0 means no tick is scheduled. The first collision sets it and explode clears it.
    /// </summary>
    private float NextTick = 0f;
    public float PreBlowUpTickingSoundStartGapTime = 0.5f;
    public float PreBlowUpTickingSoundMinimumGapTime = 0.1f;
    [Range(1.1f, 5.0f)]
    public float PreBlowUpTickingSoundGapDivider = 2.0f;
    /// <summary>
    /// Current gap between ticks. When it is 0, the next tick seeds it from
    /// PreBlowUpTickingSoundStartGapTime.
    /// </summary>
    private float NextTickGap = 0f;
    private bool FirstCollisionTookPlace = false;
    private bool isPoolCreated;

    private void Awake()
    {
        // Runs before Start, so the override is already in place when getEffectDurration picks the
        // freeze upgrade for frozen or slowdown effects.
        if (GameData.Instance.isLiveEventVersus()
			&& multiEffectOverride != StatusEffectIds.STATUS_NONE)
        {
            effect = multiEffectOverride;
        }
    }

    // General
    protected virtual void Start()
    {
        _healthHandler = GetComponent<HealthHandler>();
        _lineRenderer = GetComponent<LineRenderer>();
        if (_lineRenderer == null)
            _lineRenderer = GetComponentInChildren<LineRenderer>();
        if (_lineRenderer)
        {
            _lineRenderer.enabled = false;
            _lineRenderer.positionCount = 37;

            // The movement handler is only fetched here, so the rings are drawn at
            // transform.position when there is no line renderer or drawAtTarget is off.
            if (drawAtTarget)
            {
                _movementHandler = GetComponent<MovementHandler>();
            }
        }
        if (lifeLineRenderer)
        {
            lifeLineRenderer.enabled = false;
            lifeLineRenderer.positionCount = 37;
        }
        reset();

        // Damage
        init();

        // check if we have a pool for the explosion
        if (!isPoolCreated && explodeEffect != PoolIds.POOLED_UNNASSIGNED)
        {
            // The pool is registered once per component, and explode shows no effect unless this
            // step ran.
            PoolSpecs dmgP = ListConfig<PoolSpecs, PoolIds>.getSpecs(explodeEffect);
            dmgP.poolSize = dmgP.initialPoolSize;
            ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(dmgP);
            isPoolCreated = true;
        }
    }

    private void init()
    {
        // Setup runs only once: RecalculateDmg overwrites dmgRadius and effectDuration, so a
        // second run would store already-adjusted values as the base.
        if (_initDone)
            return;
        _initDone = true;

        // Regular Damage
        float diffMod = damageScalesWithDifficulty ? GameData.Instance.getDamageDifficultyMultiplier() : 1f;
        // Example: damageBase 50 with a multiplier of 1.5 gives _baseDmg 75.
        _baseDmg = damageBase * diffMod;
        _baseDmgRadius = dmgRadius;

        // Damage Over Time
        float dpsDiffMod = dpsScalesWithDifficulty ? GameData.Instance.getDamageDifficultyMultiplier() : 1f;
        // effectDps is set only here; neither RecalculateDmg nor skills change it.
        effectDps = dpsBase * dpsDiffMod;
        _baseEffectDuration = effectDuration;

        RecalculateDmg();
    }

    private void RecalculateDmg()
    {
        dmg = getDamage();
        dmgRadius = getDamageRadius();
        effectDuration = getEffectDurration();
    }

    public float getDamage() // SelfExploder
    {
        // init is called lazily, so the getters work even before Start.
        if (!_initDone)
            init();

        float effectMod = 1f;
		if (gearSwrveUID != string.Empty
		    && GameData.Instance.isLiveEventVersus())
        {
            // In versus live events, the gear item's attribute scales damage, defaulting to 1: a
            // base of 40 with 1.5 deals 60.
            effectMod *= SWRVE.GetResourceAttribute(gearSwrveUID, "DeathmatchDamageMultiplier", 1f);
        }

        // _skillsData exists only after assignOwner finds PlayerSkillsData on the owner. The skill
        // value then replaces _baseDmg, so the difficulty multiplier does not apply to it.
        float dmg = damageSkill && _skillsData ? _skillsData.getSkillValue(damageSkill.Id, 0, GameData.Instance.getSkills().DamageIncreaseUpgrade) : _baseDmg;
		return dmg * effectMod;
    }

    public float getDamageRadius() // SelfExploder
    {
        if (!_initDone)
            init();

        return radiusSkill && _skillsData ? _skillsData.getSkillValue(radiusSkill.Id, 0, GameData.Instance.getSkills().RadiusIncreaseUpgrade) : _baseDmgRadius;
    }

    public float getEffectDurration() // SelfExploder
    {
        if (!_initDone)
            init();

        SkillUpgradeType effectDurationUpgrade = GameData.Instance.getSkills().DurationIncreaseUpgrade;
        if (effect == StatusEffectIds.STATUS_FROZEN || effect == StatusEffectIds.STATUS_SLOWDOWN)
            effectDurationUpgrade = GameData.Instance.getSkills().FreezeDurationUpgrade;

        return effectDurationSkill && _skillsData ? _skillsData.getSkillValue(effectDurationSkill.Id, 0, effectDurationUpgrade) : _baseEffectDuration;
    }

    protected virtual void Update()
    {
        // The life ring grows linearly with elapsed life: lifeTime 2 and dmgRadius 5 give radius
        // 2.5 after one second.
        if (lifeLineRenderer && (Time.time - _lifeStart) > 0 && _isActive)
        {
            float pct = (Time.time - _lifeStart) / lifeTime;
            float radius = pct * (dmgRadius);
            lifeLineRenderer.SetPositions(Utils.getCirclePoints(_movementHandler && _movementHandler.movementVector != null ? _movementHandler.movementVector.Value : transform.position, radius, 36));
            lifeLineRenderer.enabled = true;
        }

        // A negative lifeTime turns the timer off, leaving death, collision or react as the
        // triggers.
        if ((lifeTime >= 0 && (Time.time - _lifeStart) > lifeTime)
            || (explodeOnDeath && _healthHandler && _healthHandler.isDead()))
        {
            if (_isActive)  // only if we are active
                explode();
        }

        if (_isActive && _lineRenderer)
        {
            if (_lineRadius < dmgRadius)
            {
                // Grows by twice dmgRadius per second, so it reaches full size in 0.5 s.
                _lineRadius += dmgRadius * Time.deltaTime * 2f;
                _lineRadius = Mathf.Min(_lineRadius, dmgRadius);
            }
            _lineRenderer.SetPositions(Utils.getCirclePoints(_movementHandler && _movementHandler.movementVector != null ? _movementHandler.movementVector.Value : transform.position, _lineRadius, 36));
            _lineRenderer.enabled = true;
        }

        //Play the ticking sound(s), before blow-up
        if (PreBlowUpTickingSound != SoundIds.SOUND_NONE && NextTick > 0 && Time.time > NextTick)
        {
            // Ticks speed up geometrically: with start gap 0.5, divider 2 and minimum 0.1, the
            // gaps run 0.25, 0.125, then 0.1 from there on. Subtracting how late this frame is
            // keeps the schedule from drifting.
            float delta = Time.time - NextTick;
            if (NextTickGap == 0f)
            {
                NextTickGap = PreBlowUpTickingSoundStartGapTime;
            }
            NextTickGap /= PreBlowUpTickingSoundGapDivider;
            NextTickGap = Mathf.Max(NextTickGap, PreBlowUpTickingSoundMinimumGapTime);
            NextTick = Time.time + NextTickGap - delta;
            AudioManager.Instance.playSound(PreBlowUpTickingSound);
        }
    }

    public virtual void reset() // SelfExploder
    {
        _hasExploded = false;
        // Restarting _lifeStart here makes lifeTime count from reset, or from the first collision
        // when triggerOnCollision is set.
        _lifeStart = Time.time;
        _lineRadius = 0f;
        if (triggerOnCollision)
        {
            _isActive = false;
        }
        else
        {
            _isActive = true;
        }
        if (_lineRenderer)
        {
            _lineRenderer.enabled = false;
        }
        if (lifeLineRenderer)
        {
            lifeLineRenderer.enabled = false;
        }
    }

    public void explode() // SelfExploder
    {
        if (_hasExploded)
            return;

        _hasExploded = true;

        if (cameraShakeStrength > 0)
        {
            LevelController.Instance.mainCamera.GetComponent<CameraFollow>().shake(0.25f, cameraShakeStrength, gameObject.transform.position);
        }

        if (explodeEffect != PoolIds.POOLED_UNNASSIGNED && isPoolCreated)
        {
            GameObject go = ListConfig<PoolSpecs, PoolIds>.getFromPool(explodeEffect);
            if (go != null)
            {
                // Placed 0.2 above the origin and scaled to the blast diameter, so radius 3 gives
                // scale 6.
                go.transform.position = transform.position + Vector3.up * 0.2f;
                if (scaleExplodeEffect)
                {
                    go.transform.localScale = Vector3.one * dmgRadius * 2;
                }
            }
        }

        // Targets are searched with the scaled radius, while the effect and rings use dmgRadius
        // itself. Damage does not fall off with distance.
        List<ObjectInfo> objects = LevelInfo.Instance.getObjectsInArea(transform.position, dmgRadius*dmgRadiusScalerForLookingForTargets);
        foreach (ObjectInfo obj in objects)
        {
            // Make sure not the owner
            if (obj.obj != _owner)
            {
                // Objects without a HealthHandler keep gotHit true and still receive the status
                // effect; objects with one get it only if their type is in targetTypes.
                bool gotHit = true;
                // Hit
                if (obj.healthHandler)
                {
                    if (Utils.isHealthTypeInArray(obj.healthHandler.type, targetTypes))
                    {
                        Vector3 directionalForce = (obj.obj.transform.position - transform.position).normalized;

                        float damageToDeal = dmg;
                        if (obj.healthHandler.type == HealthType.TYPE_FRIENDLY) {
                            // Example: 100 damage with friendlyFireReduction 0.25 deals 75 to a
                            // friendly.
                            damageToDeal *= (1f - friendlyFireReduction);
                        }

                        obj.healthHandler.getHit(directionalForce * 1000, damageToDeal, DamageType.TYPE_DEFAULT, _owner, isDamageFromGear, sourceId);
                    }
                    else
                    {
                        gotHit = false;
                    }
                }

                // Effect
                if (obj.statusEffectHandler && gotHit)
                {
                    obj.statusEffectHandler.applyStatusEffect(effect, effectDuration, effectDps, _owner);
                }
            }
        }

        //sound section
        if (soundEffect != SoundIds.SOUND_NONE)
        {
            AudioManager.Instance.playSoundAttenuated(soundEffect, transform, 0);
        }

        //Restart internal 'sound' variables, so that next time the rocket would be shot, the crash- and blow-up sounds would play as were planned
        FirstCollisionTookPlace = false;
        OnCollisionSoundWasPlayed = false;
        NextTick = 0;
        NextTickGap = 0;

        // Deactivating stops Update, so no further explosion or ticking happens until the object
        // is active again.
        gameObject.SetActive(false);
    }

    public void assignOwner(GameObject owner) // SelfExploder
    {
        _owner = owner;
        // owner must not be null, because its components are read directly. If skill data is
        // present, damage, radius and duration are recomputed at once.
        _skillsData = _owner.GetComponent<PlayerSkillsData>();
        if (_skillsData)
        {
            RecalculateDmg();
        }

		// A sourceId that is already set is kept; otherwise it is taken from the owner's attack
		// handler.
		if (sourceId == string.Empty
		    && _owner.GetComponent<AttackHandler>())
		{
			sourceId = _owner.GetComponent<AttackHandler>().GetWeaponSkillID();
		}
	}

    public override void react(GameObject target)
    {
        // Any bullet hit detonates, whatever the target.
        explode();
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        // This early return also skips the trigger, sound and ticking logic below.
        if (collision.gameObject.CompareTag("Player"))
        {
            //We are hit, but we are not going down.
            return;
        }

        //Regular code
        if (explodeOnCollision)
        {
            explode();
        }
        if (triggerOnCollision && !_isActive)
        {
            _isActive = true;
            _lifeStart = Time.time;
        }

        //Collision impact sound
        if (OnCollisionSoundId != SoundIds.SOUND_NONE)
        {
            // When CollisionSoundPlayerOnFirstCollisionOnly is set, the sound plays once until
            // explode clears the flag; otherwise it plays on every collision.
            if (!OnCollisionSoundWasPlayed || !CollisionSoundPlayerOnFirstCollisionOnly)
            {
                bool PlayCollisionSound = true;
                if (CollisionSoundPlayerOnFirstCollisionOnly)
                {
                    if (OnCollisionSoundWasPlayed)
                    {
                        PlayCollisionSound = false;
                    }
                }
                if (PlayCollisionSound)
                {
                    AudioManager.Instance.playSound(OnCollisionSoundId);
                    OnCollisionSoundWasPlayed = true;
                }
            }
        }

        //Starting pre=blow-up ticking sound
        if (!FirstCollisionTookPlace)
        {
            // NextTickGap is 0 at start and after explode, so the first tick fires on the next
            // frame.
            NextTick = Time.time + NextTickGap;
            FirstCollisionTookPlace = true;
        }
    }
}
