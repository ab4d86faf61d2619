/*
 * Drives a boss breath attack in three timed phases: the parent turns toward the target, then
 * breathes a cone of flame that hurts friendly health handlers, then a short wind-down.
 * StartAction resets the timer and animator flags and starts actionRoutine on LevelController. The
 * routine adds UpdateTime to ActionTime on each step and compares the total with the phase limits,
 * so phases count steps rather than measured time. When it finishes it stops the particles,
 * schedules their destruction and calls callActionEnded. StopAction stops the routine and destroys
 * the flame instance at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewBossAction", menuName = "Config/BossActions/RhinoConeBreathAction")]
public class RhinoConeBreathAction : BossAction
{
    [Header("Skill configuration")]
    [Range(5, 10)]
    public float ConeLength = 5;

    [Range(10, 60)]
    public float ConeAngle = 30;
    /// <summary>
    /// Length of the flame phase in ActionTime units. It is also the camera shake length unless
    /// OverrideActionDurationWithTimeLimitedShake is set.
    /// </summary>
    public float Duration;

    /// <summary>
    /// Each friendly object that is hit loses DamagePerSecond * Time.deltaTime on every routine
    /// step of the flame and post-roar phases.
    /// </summary>
    [Tooltip("This means how much damage will be applied in a cone of breath for each DamageInterval")]
    public float DamagePerSecond;

    [Header("Action steps timing")]
    public float PrepareToRoar = 0.5f;

    public float PostRoar = 0.5f;
    
    public SoundIds RoarSoundId = SoundIds.SOUND_NONE;

    [Header("Additional settings")]
    public bool CameraShake;

    public float CameraShakeStrength;
    
    /// <summary>
    /// A value above 0 replaces Duration as the shake length, and StartCameraShake ends the shake
    /// itself. At 0, the first post-roar step stops the shake.
    /// </summary>
    [Tooltip("0 means that shake will last the whole action duration")]
    public float OverrideActionDurationWithTimeLimitedShake = 0f;

    [Header("Required prefabs/configs")]
    public GameObject FlameParticlesDesertPrefab;
    public GameObject FlameParticlesJunglePrefab;
    public GameObject FlameParticlesArcticPrefab;

    [Tooltip("0 to Destroy immediatelly")]
    [Range(0f, 5f)]
    public float StopParticlesAndDestroyAfterDelay = 0f;

    /// <summary>
    /// Set only when the flame phase begins. applyBreathDamage checks this field, so no damage is
    /// dealt while it is null.
    /// </summary>
    private GameObject flameParticles;
    private Coroutine coroutine;
    private ParticleSystem ps;
    private float ActionTime;
    private Animator animator;
    private bool IsRoaring = false;
    private float RotateToTargetSpeed;

    private GameObject _parent;
    private GameObject _target;
    
    /// <summary>
    /// Fixed amount added to ActionTime on each step. It is also the base of the Slerp fraction in
    /// RotateToTarget.
    /// </summary>
    private float UpdateTime = 0.01f;
    private WaitForSeconds UpdateWaitTime = CoroutineUtils.General.WaitFor10Ms;

    public override void Initialize() {
    }

    public override void StartAction(GameObject parent, GameObject target = null) {
        _parent = parent;
        _target = target;

        //started
        ActionTime = 0f;
        IsRoaring = false;
        animator = parent.GetComponent<Animator>();
        animator.SetBool("IsMoving", false);
        animator.SetBool("IsRoaring", true);

        // The parent must have a ChargeIndicatorArrows component, or reading RotateToTargetSpeed
        // throws.
        RotateToTargetSpeed = parent.GetComponent<ChargeIndicatorArrows>().RotateToTargetSpeed;

        // The routine runs on LevelController so StopAction can stop it through the same host.
        coroutine = LevelController.Instance.StartCoroutine(actionRoutine(parent));
    }

    private void StartParticles(GameObject parent)
    {
        // Start flame particles
        switch (GameData.Instance.getSessionPlanet())
        {
            // Any planet other than desert or jungle gets the arctic prefab.
            default:
                flameParticles = GameObject.Instantiate(FlameParticlesArcticPrefab, parent.transform, false);
                break;
            case PlanetIds.PLANET_DESERT:
                flameParticles = GameObject.Instantiate(FlameParticlesDesertPrefab, parent.transform, false);
                break;
            case PlanetIds.PLANET_JUNGLE:
                flameParticles = GameObject.Instantiate(FlameParticlesJunglePrefab, parent.transform, false);
                break;
            case PlanetIds.PLANET_ICE:
                flameParticles = GameObject.Instantiate(FlameParticlesArcticPrefab, parent.transform, false);
                break;
        }
        ps = flameParticles.GetComponent<ParticleSystem>();
        var shape = ps.shape;
        shape.length = ConeLength;
        shape.angle = ConeAngle;
        // Places the emitter one unit forward and 0.3 up in the parent's local space, so it stays
        // at the same spot on the parent as the parent turns.
        flameParticles.transform.localPosition = (Vector3.forward + Vector3.up * 0.3f);
    }
    
    private void RotateToTarget() {
        var targetRotation = Quaternion.LookRotation(_target.transform.position - _parent.transform.position);
        // Slerp clamps its fraction to the range 0 to 1. With a speed of 5 the parent turns 0.05
        // of the remaining angle per step. A speed of 100 or more snaps it straight to the target.
        _parent.transform.rotation = Quaternion.Slerp(_parent.transform.rotation, targetRotation, UpdateTime * RotateToTargetSpeed);
    }

    /// <summary>
    /// Example with PrepareToRoar 0.5, Duration 2 and PostRoar 0.5: the parent turns for about 50
    /// steps, breathes until ActionTime reaches 2.5, winds down until 3.0, and then the routine
    /// ends.
    /// </summary>
    private IEnumerator actionRoutine(GameObject parent) {
        while (true)
        {
            ActionTime += UpdateTime;
            if (ActionTime < PrepareToRoar)
            {
                RotateToTarget();
            } else if (ActionTime < PrepareToRoar + Duration)
            {
                // IsRoaring makes particles, shake and sound start only on the first flame step.
                if (!IsRoaring)
                {
                    IsRoaring = true;
                    StartParticles(parent);
                    StartCameraShake(parent);
                    if (RoarSoundId != SoundIds.SOUND_NONE)
                    {
                        AudioManager.Instance.playSound(RoarSoundId);
                    }
                }
                
                RotateToTarget();
                applyBreathDamage(parent);
            } else if (ActionTime < PrepareToRoar + Duration + PostRoar)
            {
                // The first post-roar step clears the roar animation and stops a shake that has no
                // time limit. Damage keeps running while the particles still exist.
                if (IsRoaring)
                {
                    animator.SetBool("IsRoaring", false);
                    IsRoaring = false;
                    if (CameraShake && CameraShakeStrength > 0 && OverrideActionDurationWithTimeLimitedShake == 0) {
                        LevelController.Instance.mainCamera.GetComponent<CameraFollow>().stopShake(0);
                    }
                }
                applyBreathDamage(parent);
            } else
            {
                //ended
                animator.SetBool("IsMoving", true);
                break;
            }

            yield return UpdateWaitTime;
        }

        // ps stays null if the flame phase never ran, for example when Duration is 0 or less.
        if (ps != null)
        {
            ps.Stop();
        }
        
        // Stopping emission first lets the live particles fade out during the delay before the
        // instance is destroyed.
        LevelController.Instance.StartCoroutine(DestroyFlameParticlesAfterDelay(StopParticlesAndDestroyAfterDelay));
        coroutine = null;
        callActionEnded();
    }
    private void StartCameraShake(GameObject parent) {
        if (CameraShake && CameraShakeStrength > 0)
        {
            float cameraShakeDuration = Duration;
            if (OverrideActionDurationWithTimeLimitedShake > 0)
            {
                cameraShakeDuration = OverrideActionDurationWithTimeLimitedShake;
            }
            // Example with the override set to 1: this calls shake(2, strength, position) and then
            // stopShake(1). With the override at 0, the shake lasts twice Duration unless the
            // post-roar step stops it first.
            LevelController.Instance.mainCamera.GetComponent<CameraFollow>().shake(cameraShakeDuration * 2, CameraShakeStrength, parent.transform.position);
            if (OverrideActionDurationWithTimeLimitedShake > 0) {
                LevelController.Instance.mainCamera.GetComponent<CameraFollow>().stopShake(cameraShakeDuration);
            }
        }
    }

    /// <summary>
    /// Gets the health objects inside the particle cone. For each friendly one, it casts a ray from
    /// the parent toward _target. If the ray hits _target or hits nothing within ConeLength, the
    /// object takes damage. If the ray hits anything else, it takes none.
    /// </summary>
    private void applyBreathDamage(GameObject parent)
    {
        if (flameParticles != null)
        {
            List<ObjectInfo> ObjectsInConeWithHealthHandler =
                LevelInfo.Instance.GetObjectsInConeWithHealthHandler(flameParticles.transform, ConeAngle, ConeLength);

            for (int i = 0; i < ObjectsInConeWithHealthHandler.Count; i++)
            {
                if (ObjectsInConeWithHealthHandler[i].healthHandler.type == HealthType.TYPE_FRIENDLY)
                {
                    var directionNormalized = (_target.transform.position - parent.transform.position).normalized;
                    //eliminate height vector component from direction vector of ray
                    directionNormalized = new Vector3(directionNormalized.x, 0.1f, directionNormalized.z);

                    var originWithZeroHeightVector = new Vector3(parent.transform.position.x, 0.1f, parent.transform.position.z);

                    RaycastHit hit; 
                    if (Physics.Raycast(originWithZeroHeightVector, directionNormalized, out hit, ConeLength))
                    {
                        if (hit.collider.gameObject == _target.gameObject)
                        {
                            ObjectsInConeWithHealthHandler[i].healthHandler.getHit(Vector3.zero,
                                DamagePerSecond * Time.deltaTime, DamageType.TYPE_DEFAULT, parent, false,
                                string.Empty);
                        }
                    }
                    else
                    {
                        ObjectsInConeWithHealthHandler[i].healthHandler.getHit(Vector3.zero,
                            DamagePerSecond * Time.deltaTime, DamageType.TYPE_DEFAULT, parent, false,
                            string.Empty);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads flameParticles only after the wait, so it destroys whichever instance the field holds
    /// at that moment.
    /// </summary>
    private IEnumerator DestroyFlameParticlesAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        GameObject.Destroy(flameParticles);
    }

    public override void AnimationEvent(string param) {
    }

    /// <summary>
    /// Animator flags are left as they are here. Only the routine and the flame instance are
    /// cleaned up.
    /// </summary>
    public override void StopAction() {
        if (coroutine != null) {
            LevelController.Instance.StopCoroutine(coroutine);
        }
        if (flameParticles) {
            GameObject.Destroy(flameParticles);
        }
    }
}
