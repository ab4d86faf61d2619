using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A unit's attack: it attacks its target once the target is within range, at most once every
/// attackInterval seconds. A melee attack hits the target after the contact delay; a ranged one
/// fires a pooled bullet at it. Subclasses (MeleeHandler ...) change how one attack plays out.
/// </summary>
public class AttackHandler : MonoBehaviour, IResetable
{
    /// <summary>What one attack does and how far it reaches.</summary>
    [Serializable]
    public class AttackSpecs
    {
        public float damage;
        public float range;
        public DamageType damageType = DamageType.TYPE_NORMAL;
        public bool isMeleeAttack = true;
        // Seconds from the start of one attack to the start of the next.
        public float attackInterval = 1f;
        // The bullet of a ranged attack, its speed and knockback force.
        public PoolIds bullet = PoolIds.POOLED_UNNASSIGNED;
        public float bulletSpeed;
        public float bulletForce;
    }

    public float dmgModifier = 1f;
    // While set, no new attack starts.
    public bool preventAttacks;
    // Degrees per second the unit turns toward its target; below 0 it faces the target at once.
    public float maxAngleDelta = -1;
    // Called when an attack has been delivered.
    public Action attackCallback;

    [SerializeField]
    protected AttackSpecs _specs = new AttackSpecs();
    // Seconds from the start of an attack to its hit.
    [SerializeField]
    protected float _contactDelay;

    protected GameObject _target;
    // The target of the attack under way, and the collider radii its reach is measured with.
    protected GameObject _attackTarget;
    protected float _attackTargetColliderRadius;
    protected float _selfColliderRadius;

    private bool _isAttacking;
    private float _contactTime;
    private float _nextAttackTime;

    protected virtual void Start()
    {
        _selfColliderRadius = colliderRadius(gameObject);
    }

    protected virtual void Update()
    {
        if (_isAttacking || preventAttacks || _target == null || !_target.activeInHierarchy)
        {
            return;
        }
        if (!isInAttackRange(_target))
        {
            return;
        }
        turnTowards(_target.transform.position);
        if (Time.time >= _nextAttackTime)
        {
            _nextAttackTime = Time.time + _specs.attackInterval;
            _attackTarget = _target;
            _attackTargetColliderRadius = colliderRadius(_target);
            _contactTime = Time.time + _contactDelay;
            StartCoroutine(attack());
        }
    }

    private IEnumerator attack()
    {
        _isAttacking = true;
        yield return StartCoroutine(delayedAttack());
        _isAttacking = false;
    }

    /// <summary>
    /// One attack: after the contact delay a melee attack hits the target if it is still within
    /// 1.5 × range (plus both radii); a ranged one fires its bullet at it.
    /// </summary>
    public virtual IEnumerator delayedAttack()
    {
        yield return new WaitForSeconds(_contactDelay);
        if (_attackTarget == null || !_attackTarget.activeInHierarchy)
        {
            yield break;
        }
        if (_specs.isMeleeAttack)
        {
            if (Vector3.Distance(_attackTarget.transform.position, transform.position) < _specs.range * 1.5f + _attackTargetColliderRadius + _selfColliderRadius)
            {
                HealthHandler targetHealth = _attackTarget.GetComponent<HealthHandler>();
                if (targetHealth)
                {
                    targetHealth.getHit(Vector3.zero, getDamage() * dmgModifier, _specs.damageType, gameObject);
                }
            }
        }
        else
        {
            fireAt(_attackTarget, getDamage() * dmgModifier);
        }
        if (attackCallback != null)
        {
            attackCallback.Invoke();
        }
    }

    /// <summary>Fires one pooled bullet from here at the target.</summary>
    protected void fireAt(GameObject target, float damage)
    {
        GameObject bullet = getBullet();
        if (bullet == null)
        {
            return;
        }
        bullet.transform.position = getBulletSpawnPosition();
        bullet.transform.rotation = getAimedTransform().rotation;
        BulletHandler bulletHandler = bullet.GetComponent<BulletHandler>();
        bulletHandler.init(_specs.bulletSpeed, _specs.bulletForce, damage, _specs.damageType, this);
        bulletHandler.setTarget(target);
    }

    protected virtual Vector3 getBulletSpawnPosition()
    {
        return transform.position + Vector3.up;
    }

    /// <summary>The part that turns to face the target.</summary>
    protected virtual Transform getAimedTransform()
    {
        return transform;
    }

    protected virtual GameObject getBullet()
    {
        return _specs.bullet == PoolIds.POOLED_UNNASSIGNED ? null : ListConfig<PoolSpecs, PoolIds>.getFromPool(_specs.bullet);
    }

    protected void turnTowards(Vector3 position)
    {
        Transform aimed = getAimedTransform();
        Vector3 direction = position - aimed.position;
        direction.y = 0;
        if (direction.sqrMagnitude < 0.0001f)
        {
            return;
        }
        Vector3 facing = maxAngleDelta < 0 ? direction : Vector3.RotateTowards(aimed.forward, direction, maxAngleDelta * Mathf.Deg2Rad * Time.deltaTime, 0f);
        aimed.rotation = Quaternion.LookRotation(facing);
    }

    private static float colliderRadius(GameObject go)
    {
        Collider collider = go.GetComponent<Collider>();
        return collider != null ? collider.bounds.extents.x : 0f;
    }

    public GameObject getTarget()
    {
        return _target;
    }

    public void setTarget(GameObject target)
    {
        _target = target;
    }

    /// <summary>True from the start of an attack until it has landed and its attack routine has ended.</summary>
    public bool isAttacking()
    {
        return _isAttacking || Time.time < _contactTime;
    }

    /// <summary>
    /// True while the target has no attack priority (no AttackTarget, or priority 0): the unit then
    /// keeps moving and looking for a better target while it attacks.
    /// </summary>
    public bool isZeroPriority()
    {
        AttackTarget attackTarget = _target ? _target.GetComponent<AttackTarget>() : null;
        return attackTarget == null || attackTarget.defaultPriority == 0;
    }

    /// <summary>Whether the target is within range, measured between the two colliders' edges.</summary>
    public bool isInAttackRange(GameObject target)
    {
        if (target == null)
        {
            return false;
        }
        return Vector3.Distance(target.transform.position, transform.position) <= getRange() + colliderRadius(target) + _selfColliderRadius;
    }

    public virtual float getDamage()
    {
        return _specs.damage;
    }

    public virtual float getRange()
    {
        return _specs.range;
    }

    /// <summary>Told by its bullet that it hit a unit with health.</summary>
    public virtual void enemyHit()
    {
    }

    /// <summary>The id of the weapon skill its damage is credited to; none for an enemy's own attack.</summary>
    public virtual string GetWeaponSkillID()
    {
        return string.Empty;
    }

    /// <summary>Called on pool reuse: no attack under way and no target.</summary>
    public virtual void reset()
    {
        StopAllCoroutines();
        _isAttacking = false;
        _contactTime = 0f;
        _nextAttackTime = 0f;
        _target = null;
        _attackTarget = null;
    }

}
