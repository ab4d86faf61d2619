/*
 * Dash skill. activate takes components from the owner, blocks its attacks and tap movement, makes
 * it invulnerable and turns off player-enemy collisions. Update then moves the owner along a fixed
 * flat vector until the upgraded charging time has elapsed. While moving, each target of a listed
 * health type inside chargeRadius is hit once per activation, and every new hit briefly stops the
 * owner and can lower its later speed. deactivate undoes these changes, hides this object and
 * clears the global active-item flag. setOwner must come before activate, since both the owner and
 * its skill data come from it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public class ChargeSkill : Activatable
{
    public float chargingTime;
    public float chargingSpeed;
    public float chargeDamage;
    public float chargeRadius;
    public float explosionRadius;
    public float explosionDamage;
    public GameObject explosionPrefab;
    public GameObject chargeParticlePrefab;
    public HealthType[] punchTargetTypes;

    private ThirdPersonCharacter _controller;
    private AttackHandler _attackHandler;
    private HealthHandler _healthHandler;
    private TapToMove _tapToMoveHandler;
    private float _timeOnStart;
    private bool _started = false;
    private List<ObjectInfo> _alreadyHitTargets;
    private Vector3 _movementVector;
    private float _actualDamageToApply;
    private float _actualTimeToCharge;
    private GameObject _chargeParticleGameObject;
    private float _moveChargeTime;
    private float _moveSpeed;

    public override Vector3[] getSpawnPosition()
    {
        return new Vector3[] { Vector3.zero };
    }

    public override bool isBlockingOtherActivations()
    {
        return true;
    }

    public override void activate(float end)
    {
        GameObject target = getOwner();

        _controller = target.GetComponent<ThirdPersonCharacter>();
        _attackHandler = target.GetComponent<AttackHandler>();
        _healthHandler = target.GetComponent<HealthHandler>();
        _tapToMoveHandler = target.GetComponent<TapToMove>();
        _attackHandler.preventAttacks = true;
        _attackHandler.setTarget(null);
        _healthHandler.SetGodMode(true, "ChargeSkill");
        _tapToMoveHandler.setEnabled(false);
        _alreadyHitTargets = new List<ObjectInfo>();

        // Lets the owner pass through enemies during the dash; deactivate restores both of these
        // layer pairs.
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Enemy"));
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Ignore Raycast"), LayerMask.NameToLayer("Player"));
        _movementVector = _controller.getMovementVector();

        // With no current movement input, the dash follows the character's facing direction.
        if (_movementVector == Vector3.zero)
        {
            _movementVector = _controller.gameObject.transform.TransformDirection(Vector3.forward);
        }

        // Drops the vertical part and multiplies the horizontal parts by 10; e.g. (0.6, 0.2, 0.8)
        // becomes (6, 0, 8).
        _movementVector.Scale(new Vector3(10.0f, 0.0f, 10.0f));

        // The particles sit one unit up and one forward from the owner, face back along its
        // forward axis and are parented to it so they follow it.
        _chargeParticleGameObject = Instantiate(chargeParticlePrefab, target.transform.position + target.transform.up + target.transform.forward, Quaternion.LookRotation(-target.transform.forward));
        _chargeParticleGameObject.transform.parent = target.gameObject.transform;
        _actualDamageToApply = getDamage();
        _actualTimeToCharge = getChargingTime();
        _timeOnStart = Time.time;
        _started = true;
        _controller.m_Animator.SetFloat("Charge", 1f);
        _moveChargeTime = Time.time;
        _moveSpeed = 1f;

        // The base end time is extended by chargingTime, while the dash itself ends on
        // _actualTimeToCharge in Update.
        base.activate(end + chargingTime);
    }

    public float getDamage()
    {
        float versusMultiplier = 1f;
        if (GameData.Instance.isLiveEventVersus())
        {
            // In versus live events, damage is scaled by a remote multiplier that defaults to 1.
            versusMultiplier = SWRVE.GetResourceAttribute<float>("Gear_Charge", "DeathmatchDamageMultiplier", 1f);
        }
        return _skillsData.getSkillValue(GameData.Instance.getSkills().Charge.Id, 0, GameData.Instance.getSkills().DamageIncreaseUpgrade) * versusMultiplier;
    }

    public float getChargingTime()
    {
        return _skillsData.getSkillValue(GameData.Instance.getSkills().Charge.Id, 0, GameData.Instance.getSkills().DurationIncreaseUpgrade);
    }

    protected override void Update()
    {
        base.Update();

        if (_started)
        {
            // Runs while the time elapsed since activation is below the upgraded charging time.
            if (_actualTimeToCharge > Time.time - _timeOnStart)
            {
                // Reapplied every frame so attacks stay blocked for the whole dash.
                _attackHandler.preventAttacks = true;
                _attackHandler.setTarget(null);

                // After a hit, _moveChargeTime lies 0.15 s in the future, and the owner is held
                // still until then.
                if (Time.time >= _moveChargeTime)
                {
                    _controller.Move(_movementVector, false, false, true, chargingSpeed * Time.deltaTime * _moveSpeed);
                }
                else
                {
                    _controller.Stop();
                }

                List<ObjectInfo> objects = LevelInfo.Instance.getObjectsInArea(_controller.transform.position, chargeRadius);

                for (int i = 0; i < objects.Count; i++)
                {
                    if (objects[i].healthHandler)
                    {
                        // Each target is hit at most once per activation, tracked in
                        // _alreadyHitTargets.
                        if (Utils.isHealthTypeInArray(objects[i].healthHandler.type, punchTargetTypes) && !_alreadyHitTargets.Contains(objects[i]))
                        {
                            // Knockback points along the owner's forward direction, and the
                            // owner's object is passed as the attacker.
                            objects[i].healthHandler.getHit(_controller.transform.forward, _actualDamageToApply, DamageType.TYPE_DEFAULT, _controller.gameObject, true, "CHARGE");
                            _alreadyHitTargets.Add(objects[i]);

                            // Speed is cut only by a hit outside a pause window, so several hits
                            // within 0.15 s cost one 25% cut; two separate hits leave 1 × 0.75 ×
                            // 0.75 = 0.5625 of the speed.
                            if (Time.time >= _moveChargeTime)
                            {
                                _moveSpeed *= 0.75f;
                            }

                            _moveChargeTime = Time.time + 0.15f;
                        }
                    }
                }
            }
            else
            {
                deactivate();
            }
        }
    }

    public override void deactivate()
    {
        // Destroyed immediately rather than at the end of the frame.
        DestroyImmediate(_chargeParticleGameObject);

        _started = false;
        _timeOnStart = 0f;
        _healthHandler.SetGodMode(false, "ChargeSkill");
        _attackHandler.preventAttacks = false;
        _tapToMoveHandler.setEnabled(true);
        _controller.m_Animator.SetFloat("Charge", 0f);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Enemy"), false);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Ignore Raycast"), LayerMask.NameToLayer("Player"), false);
        // Hides this skill object, which stops its Update until it is enabled again.
        gameObject.SetActive(false);
        SkillSlot.isAnyItemActive = false;
    }
}
