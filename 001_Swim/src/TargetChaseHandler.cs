using UnityEngine;

/// <summary>
/// Moves its object on the ground plane at speed to keep it between minDistance and maxDistance
/// of a target (an object, or a point held in movementVector), turning toward where it goes. Once
/// it starts to move it keeps going for at least minMovementTime; with requireLineOfSight it also
/// closes in while something stands between it and the target.
/// </summary>
public class TargetChaseHandler : MovementHandler
{
    public float minDistance;
    public float maxDistance;
    // Degrees per second it turns; below 0 it faces its direction at once.
    public float maxAngleDelta = -1;
    public float minMovementTime;
    public bool requireLineOfSight;

    private GameObject _target;
    private Vector3 _direction;
    private bool _moving;
    private float _movementStart;

    void Update()
    {
        if (!hasTarget())
        {
            _moving = false;
            return;
        }
        Vector3 toTarget = targetPosition() - transform.position;
        toTarget.y = 0;
        float distance = toTarget.magnitude;

        float step = 0f;
        if (distance > maxDistance || (requireLineOfSight && !hasLineOfSight()))
        {
            step = distance - Mathf.Max(maxDistance, 0f);
            if (step <= 0f)
            {
                step = distance;
            }
        }
        else if (distance < minDistance)
        {
            step = distance - minDistance;
        }
        else if (_moving && Time.time - _movementStart < minMovementTime)
        {
            step = distance;
        }

        if (step == 0f || distance < 0.0001f)
        {
            _moving = false;
            if (movementVector.HasValue)
            {
                movementVector = null;
            }
            return;
        }
        if (!_moving)
        {
            _moving = true;
            _movementStart = Time.time;
        }
        _direction = toTarget / distance;
        float move = Mathf.Min(Mathf.Abs(step), speed * Time.deltaTime);
        transform.position += _direction * move * Mathf.Sign(step);
        Vector3 facing = maxAngleDelta < 0 ? _direction : Vector3.RotateTowards(transform.forward, _direction, maxAngleDelta * Mathf.Deg2Rad * Time.deltaTime, 0f);
        transform.rotation = Quaternion.LookRotation(facing);
    }

    private Vector3 targetPosition()
    {
        return _target != null ? _target.transform.position : movementVector.Value;
    }

    private bool hasLineOfSight()
    {
        if (_target == null)
        {
            return true;
        }
        Vector3 origin = transform.position + Vector3.up * 0.5f;
        Vector3 direction = _target.transform.position + Vector3.up * 0.5f - origin;
        RaycastHit hit;
        return !Physics.Raycast(origin, direction, out hit, direction.magnitude) || hit.collider.gameObject == _target || hit.collider.gameObject == gameObject;
    }

    public override void setTarget(GameObject target)
    {
        _target = target;
        movementVector = null;
    }

    public override void setTarget(Vector3 target)
    {
        _target = null;
        movementVector = target;
    }

    public override bool hasTarget()
    {
        return (_target != null && _target.activeInHierarchy) || movementVector.HasValue;
    }

    public override bool hasReachedTarget()
    {
        return hasTarget() && !_moving;
    }

    public override Vector3 getDirectionVector()
    {
        return _moving ? _direction : Vector3.zero;
    }

    /// <summary>Seconds to reach maxDistance of the target at speed.</summary>
    public override float getTimeToTarget()
    {
        if (!hasTarget() || speed <= 0f)
        {
            return 0f;
        }
        Vector3 toTarget = targetPosition() - transform.position;
        toTarget.y = 0;
        return Mathf.Max(0f, toTarget.magnitude - Mathf.Max(maxDistance, 0f)) / speed;
    }

    public override bool isMoving()
    {
        return _moving;
    }

    public float timeCompensationLimit;
    public float maxTimeCompensation;
}
