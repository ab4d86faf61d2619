/*
 * Runs a boss charge attack from a ScriptableObject whose timed loop is hosted as a coroutine on
 * LevelController. StartAction draws random pre-charge, charge, speed and stun durations. The loop
 * then turns the boss toward the target and attaches homing and collision components for the
 * charge. It enters a stun when the charge time runs out, or earlier when
 * RhinoCollisionDetectionHandler reports a hit through HitRegisteredAction. A bump during
 * pre-charge ends the action at once through PreChargeHitRegisteredAction, and StopAction removes
 * the added components and stops the loop.
 */
using System;
using UnityEngine;
using System.Collections;

[CreateAssetMenu(fileName = "NewBossAction", menuName = "Config/BossActions/RhinoChargeToPlayerAction")]
public class RhinoChargeToPlayerAction : BossAction
{
    [Header("Pre Charge")]
    public float PreChargeTimeMin = 0.5f;
    public float PreChargeTimeMax = 2f;
    /// <summary>
    /// Drawn again in each StartAction from the Min/Max pair above, so this initial value is never
    /// read; the same holds for ChargeTime and ChargeSpeed.
    /// </summary>
    private float PreChargeTime = 1f;

    [Header("Charge")]
    public float ChargeTimeMin = 2.0f;
    public float ChargeTimeMax = 4.0f;
    private float ChargeTime = 2.0f;

    public float ChargeSpeedMin = 5f;
    public float ChargeSpeedMax = 10f;
    private float ChargeSpeed = 5;

    public float Damage = 20;

    public float InStunHitDamageMultiplier = 1f;

    [Header("Stun")]
    public GameObject StunParticlePrefab;
    private GameObject StunParticles;
    public bool LoopStunSound = false;
    public float StunAfterCollisionTimeMin = 3f;
    public float StunAfterCollisionTimeMax = 5f;
    public float StunAfterFatigueTimeMin = 1f;
    public float StunAfterFatigueTimeMax = 2f;
    /// <summary>
    /// Holds whichever of the two drawn stun durations applies to the current stun; the stunned
    /// branch compares the restarted ActionTime against it.
    /// </summary>
    private float StunTime = 0.0f;
    private float StunCollisionTime = 0.0f;
    private float StunFatigueTime = 0.0f;
    public Vector3 StunParticlePrefabPossition = Vector3.zero;
    public Vector3 StunParticleScale = Vector3.one;
    public Vector3 StunParticleRotation = Vector3.one;
    public SoundIds StunSound = SoundIds.SOUND_NONE;
    private bool IsStunned = false;
    private Animator animator;
    private Coroutine movementCoroutine = null;

    private GameObject _parent;
    private GameObject _target;

    private Vector3 TargetPosition;

    /// <summary>
    /// Grows by UpdateTime on every loop iteration rather than by measured time, and restarts at
    /// zero when a stun begins, so during a stun it counts time since the stun started.
    /// </summary>
    private float ActionTime = 0.0f;

    private HomingMovementHandler HomingHandler;
    private RhinoCollisionDetectionHandler CollisionDetectionHandler;
    private RhinoPreChargeCollisionDetectionHandler PreChargeCollisionDetectionHandler;

    [Header("Other")]
    public float CollishionCammeraShakeStrength = 3f;
    public float CollishionCammeraShakeTime = 0.35f;
    private CameraFollow CamFollowHandler;

    private RhinoCollisionMovingPlayer _rhinoCollisionMovingPlayer;
    [Space]
    public float PlayerRecoilTime = 0.5f;
    public float PlayerRecoilSpeed = 5f;

    /// <summary>
    /// Phases advance by iteration count, so an iteration that waits longer than this step
    /// stretches them in real time.
    /// </summary>
    private float UpdateTime = 0.01f;
    private WaitForSeconds UpdateWaitTime = CoroutineUtils.General.WaitFor10Ms;
    float RotateToTargetSpeed = 0;

    public override void Initialize()
    {

    }

    public override void StartAction(GameObject parent, GameObject target = null)
    {
        // Run state lives in fields of this object, so a second StartAction before the first run
        // ends overwrites values the running loop still reads.
        _parent = parent;
        _target = target;
        // The target is required despite its null default, since its position is read here; this
        // snapshot is later used only as the camera-shake origin.
        TargetPosition = target.transform.position;

        PreChargeTime = UnityEngine.Random.Range(PreChargeTimeMin, PreChargeTimeMax);
        ChargeTime = UnityEngine.Random.Range(ChargeTimeMin, ChargeTimeMax);
        ChargeSpeed = UnityEngine.Random.Range(ChargeSpeedMin, ChargeSpeedMax);

        StunCollisionTime = UnityEngine.Random.Range(StunAfterCollisionTimeMin, StunAfterCollisionTimeMax);
        StunFatigueTime = UnityEngine.Random.Range(StunAfterFatigueTimeMin, StunAfterFatigueTimeMax);


        animator = parent.GetComponent<Animator>();
        animator.SetBool("IsMoving", false);
        animator.SetBool("IsPreCharging", true);

        ActionTime = 0.0f;
        // The parent must carry ChargeIndicatorArrows, which the loop also uses to show and hide
        // the arrows and as the stun particle mount.
        RotateToTargetSpeed = parent.GetComponent<ChargeIndicatorArrows>().RotateToTargetSpeed;

        // A ScriptableObject has no StartCoroutine of its own, so LevelController hosts the loop;
        // the handle is kept so StopAction can stop it.
        movementCoroutine = LevelController.Instance.StartCoroutine(actionCoroutine(parent, target));

        // Unity's null check treats a destroyed component as null, so after an earlier run
        // destroyed the handler a fresh one is added here.
        if (PreChargeCollisionDetectionHandler == null)
        {
            PreChargeCollisionDetectionHandler = parent.AddComponent<RhinoPreChargeCollisionDetectionHandler>();
            PreChargeCollisionDetectionHandler.OnCollisionStayAction = PreChargeHitRegisteredAction;
        }
    }

    private IEnumerator actionCoroutine(GameObject parent, GameObject target = null)
    {
        while (true)
        {
            // Example: with PreChargeTime 1.2 and ChargeTime 3, iterations 1 to 119 are
            // pre-charge, charging runs until ActionTime reaches 4.2, and then the fatigue stun
            // starts from zero.
            ActionTime += UpdateTime;

            if (IsStunned == false)
            {
                if (ActionTime < PreChargeTime)
                {
                    animator.SetBool("IsPreCharging", true);
                    animator.SetBool("IsCharging", false);
                    parent.GetComponent<ChargeIndicatorArrows>().Show(target);
                    Quaternion targetRotation = Quaternion.LookRotation(_target.transform.position - parent.transform.position);
                    // Each step moves a fraction UpdateTime × RotateToTargetSpeed of the remaining
                    // angle; with speed 5 that is 5% per step, so the turn slows as it nears the
                    // target.
                    parent.transform.rotation = Quaternion.Slerp(parent.transform.rotation, targetRotation, UpdateTime * RotateToTargetSpeed);

                }
                else if (ActionTime >= PreChargeTime && ActionTime < PreChargeTime + ChargeTime)
                {
                    // Repeated on every charge iteration, but the null check stops it after the
                    // first destroy; from then on bumps no longer end the action early.
                    if (PreChargeCollisionDetectionHandler != null)
                    {
                        Destroy(PreChargeCollisionDetectionHandler);
                    }

                    parent.GetComponent<ChargeIndicatorArrows>().Hide();

                    // Added once per charge; ClearHandlers destroys it at the stun, so the next
                    // run adds a new one with its freshly drawn ChargeSpeed.
                    if (HomingHandler == null)
                    {
                        HomingHandler = parent.AddComponent<HomingMovementHandler>();
                        HomingHandler.target = target.gameObject;
                        HomingHandler.speed = ChargeSpeed;
                        HomingHandler.AngularSpeed = 40;
                        HomingHandler.MaxHomingAngle = 45;
                    }

                    if (CollisionDetectionHandler == null)
                    {
                        CollisionDetectionHandler = parent.AddComponent<RhinoCollisionDetectionHandler>();
                        CollisionDetectionHandler.DamageAmount = Damage;
                        // From here on, hits route to HitRegisteredAction, which starts the
                        // collision stun.
                        CollisionDetectionHandler.HitRegisteredAction = HitRegisteredAction;
                    }

                    animator.SetBool("IsPreCharging", false);
                    animator.SetBool("IsCharging", true);
                    // Running out of charge time stuns for the shorter fatigue duration; a hit sets
                    // the collision time instead.
                    StunTime = StunFatigueTime;
                }
                else
                {
                    // Reached only when no hit ended the charge; StartStunMode restarts
                    // ActionTime, so from the next iteration the stunned branch counts down the
                    // fatigue stun.
                    StartStunMode();
                }
            }
            else
            {
                if (ActionTime < StunTime)
                {
                    // Called on every stunned iteration, but it builds the particles and starts
                    // the sound only once.
                    ShowStunVFX(parent);
                }
                else
                {
                    break;
                }
            }
            yield return UpdateWaitTime;
        }

        // A finished stun clears the flags, particles and loop sound and restores normal damage
        // before the end is reported.
        ActionTime = 0.0f;
        IsStunned = false;
        animator.SetBool("IsStunned", false);
        HideStunVFX();
        ApplyInStunDamageMoltiplier(1);
        callActionEnded();
    }

    /// <summary>
    /// Ends the whole action if something is touched while the boss is still turning; StopAction
    /// stops the loop and removes components before callActionEnded, so no charge or stun follows.
    /// </summary>
    private void PreChargeHitRegisteredAction()
    {
        if (ActionTime < PreChargeTime)
        {
            animator.SetBool("IsPreCharging", false);
            if (PreChargeCollisionDetectionHandler != null)
            {
                Destroy(PreChargeCollisionDetectionHandler);
            }
            ActionTime = 0.0f;
            IsStunned = false;
            animator.SetBool("IsStunned", false);
            StopAction();
            callActionEnded();
        }
    }
    private void HitRegisteredAction(Vector3 ChargeCollisionVector, float TargetHealthLevel)
    {
        // Wall hits arrive with a zero vector and negative-infinity health, so the recoil push is
        // added only for a player who still has health.
        if (ChargeCollisionVector != Vector3.zero && TargetHealthLevel > 0)
        {
            _rhinoCollisionMovingPlayer = _target.AddComponent<RhinoCollisionMovingPlayer>();
            _rhinoCollisionMovingPlayer.MovementDirection = ChargeCollisionVector;
            _rhinoCollisionMovingPlayer.MovementTime = PlayerRecoilTime;
            _rhinoCollisionMovingPlayer.MovementSpeed = PlayerRecoilSpeed;
        }

        if (CollishionCammeraShakeStrength > 0)
        {
            if (CamFollowHandler == null)
            {
                CamFollowHandler = LevelController.Instance.mainCamera.GetComponent<CameraFollow>();
            }
            CamFollowHandler.shake(CollishionCammeraShakeTime, CollishionCammeraShakeStrength, TargetPosition);
        }
        // Setting this before StartStunMode is safe from being replaced, because the charge branch
        // no longer runs once IsStunned is true.
        StunTime = StunCollisionTime;
        StartStunMode();
    }

    public override void AnimationEvent(string param)
    {

    }

    public override void StopAction()
    {
        // Does nothing before the first StartAction has started the loop.
        if (movementCoroutine != null)
        {
            HideStunVFX();
            animator.SetBool("IsCharging", false);
            animator.SetBool("IsPreCharging", false);
            if (HomingHandler != null)
            {
                Destroy(HomingHandler);
            }

            if (CollisionDetectionHandler != null)
            {
                Destroy(CollisionDetectionHandler);
            }

            if (PreChargeCollisionDetectionHandler != null)
            {
                Destroy(PreChargeCollisionDetectionHandler);
            }

            LevelController.Instance.StopCoroutine(movementCoroutine);
            _parent.GetComponent<ChargeIndicatorArrows>().Hide();
            // Resets the damage multiplier so an interrupted stun does not leave the boss taking
            // extra damage, and the stun itself, so the next start charges again.
            ApplyInStunDamageMoltiplier(1);
            IsStunned = false;
            animator.SetBool("IsStunned", false);
        }
    }

    /// <summary>
    /// Removing these ends homing movement and hit reports for the stun; the fields then test as
    /// null, so the next charge adds new ones.
    /// </summary>
    private void ClearHandlers()
    {
        if (HomingHandler != null)
        {
            Destroy(HomingHandler);
        }

        if (CollisionDetectionHandler != null)
        {
            Destroy(CollisionDetectionHandler);
        }
    }

    private void StartStunMode()
    {
        ClearHandlers();
        IsStunned = true;
        ActionTime = 0.0f;
        animator.SetBool("IsStunned", true);
        animator.SetBool("IsCharging", false);
        ApplyInStunDamageMoltiplier(InStunHitDamageMultiplier);
    }
    /// <summary>
    /// A HealthHandler is optional on the parent; without one the multiplier is skipped. Passing 1
    /// restores normal damage.
    /// </summary>
    private void ApplyInStunDamageMoltiplier(float Value)
    {
        HealthHandler healthHander = _parent.GetComponent<HealthHandler>();
        if (healthHander != null)
        {
            healthHander.StunModeHitDamageMultiplier = Value;
        }
    }

    private void ShowStunVFX(GameObject parent)
    {
        if (StunParticles == null)
        {
            if (StunParticlePrefab != null)
            {
                // Falls back to the boss root when no bone mount object is assigned.
                Transform MountPoint = parent.transform;
                GameObject mountObject = parent.GetComponent<ChargeIndicatorArrows>().ChargeStunParticlesBoneMountObject;
                if (mountObject != null)
                {
                    MountPoint = mountObject.transform;
                }

                StunParticles = GameObject.Instantiate(StunParticlePrefab, MountPoint);
                StunParticles.transform.localPosition = StunParticlePrefabPossition;
                StunParticles.transform.localRotation = Quaternion.Euler(StunParticleRotation);

                StunParticles.transform.localScale = StunParticleScale;
                // The sound starts only when the particles are created, so it plays once per stun;
                // without a prefab there is no sound either.
                if (StunSound != SoundIds.SOUND_NONE)
                {
                    if (LoopStunSound == true)
                    {
                        AudioManager.Instance.playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(StunSound), true, 1f);
                    }
                    else
                    {
                        AudioManager.Instance.playSound(StunSound);
                    }
                }
            }
        }
    }

    private void HideStunVFX()
    {
        if (StunParticles != null)
        {
            // Only a looping sound needs stopping; a one-shot ends by itself.
            if (StunSound != SoundIds.SOUND_NONE && LoopStunSound)
            {
                AudioManager.Instance.stopSoundLoop(StunSound);
            }
            // After Destroy the field tests as null, so the next stun creates new particles.
            UnityEngine.Object.Destroy(StunParticles);
        }
    }

}
