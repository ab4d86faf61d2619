/*
 * Drives a missile that circles near its owner at a wavering speed, picks the nearest living
 * hostile as its target and steers toward it, then on contact deals damage (optionally splash
 * damage) and deactivates itself. Awake fixes the damage value and the hit effect once per
 * instance. OnEnable resets per-flight state and starts a target-search coroutine and a lifetime
 * coroutine. FixedUpdate moves the missile each physics step. Search, movement and collision all
 * share target and targetHealthHandler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HomingMissileAI : MonoBehaviour
{
    public GameObject HitFxPrefab;
    public Skill DamageUpgrade;
    public SoundIds HitSound;

    [Header("Range Damage")]
    [Tooltip("If Damage is passed to other enemies in specified range")]
    public bool RangeDamageEnabled;
    [Tooltip("Damage is multiplied by this value before passing to enemies in range")]
    public float RangeDamageModifier = 1.0f;

    public float AngularSpeed = 15.0f;
    public float PatrolSpeedMin = 5.0f;
    public float PatrolSpeedMax = 7.5f;
    public float AttackSpeed = 5.0f;
    public float MaximumLifetime = 30.0f;
    public float RangeDamageRadius = 1.0f;

    private Transform target;
    private HealthHandler targetHealthHandler;

    /// <summary>
    /// Current heading, kept at unit length. Each physics step turns it a limited amount toward the
    /// aim point, so turns are gradual.
    /// </summary>
    Vector3 direction = Vector3.forward;
    /// <summary>
    /// Turn rate in degrees per second. It resets to AngularSpeed while patrolling and grows while
    /// chasing.
    /// </summary>
    private float currentAngularSpeed;
    ParticleSystem _hitFx;
    float damage;
    float sinParamChange;
    float patrolSpeedRandomized;
    PlayerSpawned playerSpawned;
    float patrolSpeedChangeFraction;
    float sinParamChangeSpeed;

    /// <summary>
    /// Makes the first search wait 500 ms. After that, searches run every 1000 ms.
    /// </summary>
    private bool lookingForTargetForTheFirstStime;

    void Awake()
    {
        playerSpawned = GetComponent<PlayerSpawned>();

        currentAngularSpeed = AngularSpeed;

        if (HitFxPrefab)
        {
            // The effect is created once per missile and stays inactive until a hit, where it is
            // moved and restarted rather than recreated.
            _hitFx = Instantiate(HitFxPrefab.gameObject).GetComponent<ParticleSystem>();
            _hitFx.gameObject.SetActive(false);
        }
        // Damage is computed only here, so re-enabling the object does not recompute it.
        damage = DamageUpgrade.GetSkillValue(GameData.Instance.getSkills().DamageIncreaseUpgrade);

        if (GameData.Instance.isLiveEventVersus())
        {
            // In versus live events, damage is scaled by a remotely configured attribute whose
            // default of 1 leaves it unchanged.
            damage *= SWRVE.GetResourceAttribute<float>("Gear_HomingMissiles", "DeathmatchDamageMultiplier", 1f);
        }
    }

    void OnEnable()
    {
        // Resets per-flight state so the object can be disabled and enabled again. Patrol speed
        // and sine rate are randomized for each flight.
        target = null;
        patrolSpeedRandomized = Random.Range(PatrolSpeedMin, PatrolSpeedMax);
        patrolSpeedChangeFraction = patrolSpeedRandomized / Random.Range(3f, 5f);
        sinParamChangeSpeed = Random.Range(3f, 6f);

        lookingForTargetForTheFirstStime = true;
        StartCoroutine(searchForTarget());
        StartCoroutine(MaximumLifetimeRoutine());
    }

    IEnumerator MaximumLifetimeRoutine()
    {
        yield return new WaitForSeconds(MaximumLifetime);

        while (target && ((!target.gameObject.activeSelf || targetHealthHandler.isDead())))
        {
            yield return CoroutineUtils.General.WaitFor1000Ms;
        }

        gameObject.SetActive(false);
    }

    IEnumerator searchForTarget()
    {
        while (true)
        {
            if (lookingForTargetForTheFirstStime)
            {
                yield return CoroutineUtils.General.WaitFor500Ms;
                lookingForTargetForTheFirstStime = false;
            }

            // Unity's overloaded equality also treats destroyed objects as null, so the else
            // branch only sees a live transform.
            if (target == null)
            {
                findTarget();
            }
            else if (target)
            {
                if ((!target.gameObject.activeSelf || targetHealthHandler.isDead()))
                {
                    findTarget();
                }
            }

            yield return CoroutineUtils.General.WaitFor1000Ms;
        }
    }

    void findTarget()
    {
        // Searches 5 units around the missile first, then 12 units around the owner. If neither
        // finds anything, target keeps its previous value.
        GameObject potentialTarget = getPotentialTarget(transform.position, 5.0f);
        GameObject owner = playerSpawned.getOwner();

        if (!potentialTarget && owner)
        {
            potentialTarget = getPotentialTarget(owner.transform.position, 12.0f);
        }

        if (potentialTarget)
        {
            target = potentialTarget.transform;
            targetHealthHandler = target.GetComponent<HealthHandler>();
        }
    }

    GameObject getPotentialTarget(Vector3 position, float maxDistance)
    {
        GameObject owner = playerSpawned.getOwner();
        List<ObjectInfo> list = LevelInfo.Instance.getObjectsInArea(position, maxDistance);
        GameObject potentialTarget = null;
        // The nearest candidate wins. Because the comparison is strict, an equal distance keeps
        // the earlier list entry.
        float minDistance = float.MaxValue;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].healthHandler != null)
            {
                if (list[i].healthHandler.type == HealthType.TYPE_HOSTILE)
                {
                    if (list[i].obj.activeSelf)
                    {
                        if (!list[i].healthHandler.isDead())
                        {
                            if (list[i].obj != owner)
                            {
                                float distance = Vector3.Distance(list[i].obj.transform.position, position);
                                if (distance < minDistance)
                                {
                                    minDistance = distance;
                                    potentialTarget = list[i].obj;
                                }
                            }
                        }
                    }
                }
            }
        }
        return potentialTarget;
    }

    void OnTriggerEnter(Collider other)
    {
        GameObject owner = playerSpawned.getOwner();
        HealthHandler healthHandler = other.GetComponent<HealthHandler>();
        // Only hostile health handlers other than the owner count as a hit. Anything else is
        // passed through without effect.
        if (healthHandler && healthHandler.type == HealthType.TYPE_HOSTILE && other.gameObject != owner)
        {
            healthHandler.getHit(Vector3.zero, damage, DamageType.TYPE_DEFAULT, owner, true, "HOMING_MISSILES");
            if (RangeDamageEnabled)
            {
                List<ObjectInfo> listObjects = LevelInfo.Instance.getObjectsInArea(transform.position, RangeDamageRadius);

                foreach (ObjectInfo objInfo in listObjects)
                {
                    // Splash damage skips the directly hit object and the owner. Other hostiles
                    // within RangeDamageRadius take damage times the modifier, e.g. 40 with 0.5
                    // gives 20.
                    if (objInfo.obj == other.gameObject) { continue; }
                    if (objInfo.obj == owner) { continue; }
                    if (objInfo.healthHandler && objInfo.healthHandler.type == HealthType.TYPE_HOSTILE)
                    {
                        objInfo.healthHandler.getHit(Vector3.zero, damage * RangeDamageModifier, DamageType.TYPE_DEFAULT, owner, true, "HOMING_MISSILES");
                    }
                }
            }

            if (_hitFx)
            {
                _hitFx.transform.position = transform.position;
                // Resetting time makes a reused effect play from its start.
                _hitFx.time = 0;
                _hitFx.gameObject.SetActive(true);
            }
            AudioManager.Instance.playSoundAttenuated(HitSound, other.transform);

            target = null;

            // Deactivating the object also stops both coroutines, since Unity halts coroutines on
            // inactive objects.
            gameObject.SetActive(false);
        }
    }

    protected void FixedUpdate()
    {
        Move();
    }

    void Move()
    {
        // The sine phase keeps accumulating across flights because OnEnable does not reset it.
        sinParamChange += Time.fixedDeltaTime;
        if (target)
        {
            if ((!target.gameObject.activeSelf || targetHealthHandler.isDead()))
            {
                target = null;
            }
        }

        Vector3 targetPosition;
        if (target && target.gameObject.activeSelf && !targetHealthHandler.isDead())
        {
            targetPosition = target.position;
            // While chasing, the turn rate rises by AngularSpeed every second: with 15, it reaches
            // 45 deg/s after 2 s.
            currentAngularSpeed += AngularSpeed * Time.fixedDeltaTime;
        }
        else
        {
            Vector3 ownerPosition = playerSpawned.getOwner().transform.position;
            // With no target, the missile aims 1.5 units ahead of the owner along world z.
            Vector3 ahead = Vector3.forward * 1.5f;
            targetPosition = ownerPosition + ahead;
            currentAngularSpeed = AngularSpeed;
        }

        Vector3 a = direction;
        Vector3 b = (targetPosition - transform.position).normalized;
        // Zeroing y after normalizing keeps turning in the horizontal plane.
        b.y = 0;
        // For example, 15 deg/s over a 0.02 s step allows 0.3 degrees, about 0.0052 rad. The
        // magnitude delta of 0 keeps the heading's length.
        var maxRadiansDelta = currentAngularSpeed * Mathf.Deg2Rad * Time.fixedDeltaTime;

        Vector3 newDirection = Vector3.RotateTowards(a, b, maxRadiansDelta, 0f);

        direction = newDirection.normalized;

        // Patrol speed oscillates between 0.5 and 1.0 of the base: a base of 6 gives 4.5 plus
        // 1.5·sin, so 3 to 6.
        float patrolSpeedChange = patrolSpeedRandomized / 4;
        Vector3 newPosition = transform.position + direction * Time.fixedDeltaTime *
        (target != null ? AttackSpeed : patrolSpeedRandomized + -patrolSpeedChange + patrolSpeedChange * Mathf.Sin(sinParamChange * sinParamChangeSpeed));
        // Height is pinned at 0.5. LookAt runs before the move, so the missile faces its direction
        // of travel.
        newPosition.y = 0.5f;
        transform.LookAt(newPosition);
        transform.position = newPosition;
    }
}
