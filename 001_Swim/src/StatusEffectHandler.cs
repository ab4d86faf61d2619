using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The status effects (frozen, stunned, ...) active on its object, each until its end time. Frozen,
/// stunned and staggered units stand still and do not attack; slowed units move at half speed. An
/// effect given with damage per second also hurts its object every frame while it lasts.
/// </summary>
public class StatusEffectHandler : MonoBehaviour
{
    private const float SlowdownSpeedFactor = 0.5f;

    private class DamageOverTime
    {
        public float endTime;
        public float dps;
        public GameObject source;
    }

    private Dictionary<StatusEffectIds, float> _endTimes = new Dictionary<StatusEffectIds, float>();
    private List<DamageOverTime> _damageOverTime = new List<DamageOverTime>();
    private MovementHandler _slowedMovement;
    private float _speedBeforeSlowdown;
    private bool _heldStill;

    public void applyStatusEffect(StatusEffectIds effect, float duration)
    {
        applyStatusEffect(effect, duration, 0f, null);
    }

    /// <summary>A later effect of the same kind extends it to the later end time.</summary>
    public void applyStatusEffect(StatusEffectIds effect, float duration, float dps, GameObject source)
    {
        if (effect != StatusEffectIds.STATUS_NONE)
        {
            float endTime = Time.time + duration;
            float currentEnd;
            if (!_endTimes.TryGetValue(effect, out currentEnd) || currentEnd < endTime)
            {
                _endTimes[effect] = endTime;
            }
            if (effect == StatusEffectIds.STATUS_FROZEN || effect == StatusEffectIds.STATUS_STUNNED || effect == StatusEffectIds.STATUS_STAGGERED)
            {
                holdStill(_endTimes[effect] - Time.time);
            }
            else if (effect == StatusEffectIds.STATUS_SLOWDOWN && _slowedMovement == null)
            {
                _slowedMovement = GetComponent<MovementHandler>();
                if (_slowedMovement)
                {
                    _speedBeforeSlowdown = _slowedMovement.speed;
                    _slowedMovement.speed *= SlowdownSpeedFactor;
                }
            }
        }
        if (dps > 0f)
        {
            _damageOverTime.Add(new DamageOverTime { endTime = Time.time + duration, dps = dps, source = source });
        }
    }

    public bool isEffectActive(StatusEffectIds effect)
    {
        float endTime;
        return _endTimes.TryGetValue(effect, out endTime) && Time.time < endTime;
    }

    private void holdStill(float duration)
    {
        AIHandler ai = GetComponent<AIHandler>();
        if (ai)
        {
            ai.lockInternalState(duration);
        }
        else
        {
            _heldStill = true;
        }
        MovementHandler movement = GetComponent<MovementHandler>();
        if (movement)
        {
            movement.enabled = false;
        }
        AttackHandler attack = GetComponent<AttackHandler>();
        if (attack)
        {
            attack.enabled = false;
        }
    }

    void Update()
    {
        if (_slowedMovement != null && !isEffectActive(StatusEffectIds.STATUS_SLOWDOWN))
        {
            _slowedMovement.speed = _speedBeforeSlowdown;
            _slowedMovement = null;
        }

        // Units without an AI get their handlers back here; an AI switches them on when its lock ends.
        if (_heldStill && !isEffectActive(StatusEffectIds.STATUS_FROZEN) && !isEffectActive(StatusEffectIds.STATUS_STUNNED) && !isEffectActive(StatusEffectIds.STATUS_STAGGERED))
        {
            MovementHandler movement = GetComponent<MovementHandler>();
            if (movement && !movement.enabled)
            {
                movement.enabled = true;
            }
            AttackHandler attack = GetComponent<AttackHandler>();
            if (attack && !attack.enabled)
            {
                attack.enabled = true;
            }
            _heldStill = false;
        }

        HealthHandler health = GetComponent<HealthHandler>();
        for (int i = _damageOverTime.Count - 1; i >= 0; i--)
        {
            DamageOverTime dot = _damageOverTime[i];
            if (health && !health.isDead())
            {
                health.getHit(Vector3.zero, dot.dps * Time.deltaTime, DamageType.TYPE_POISON, dot.source);
            }
            if (Time.time >= dot.endTime)
            {
                _damageOverTime.RemoveAt(i);
            }
        }
    }
}
