using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

/// <summary>
/// Moves its character toward a target point through the ThirdPersonCharacter on the same object.
/// </summary>
public class TapToMove : MonoBehaviour
{
    // The player's speed; a mover added at run time (a ghost's) keeps it.
    public float speed = 5f;
    public float shootingMovementModifier = 1f;

    protected ThirdPersonCharacter _controller;
    protected Vector3? movementVector;
    protected Vector3 _facingDirection;
    protected float _draggingTime;
    // Power-ups scale the speed by this factor (1 = none).
    private float _movementSpeedModifier = 1f;

    protected virtual void Start()
    {
        _controller = GetComponent<ThirdPersonCharacter>();
        _facingDirection = transform.forward;
    }

    protected virtual void Update()
    {
        moveTowardsTarget();
    }

    public void setTarget(Vector3 target)
    {
        movementVector = target;
    }

    public void setTarget(GameObject target)
    {
        if (target == null)
        {
            movementVector = null;
        }
        else
        {
            movementVector = target.transform.position;
        }
    }

    protected virtual void moveTowardsTarget()
    {
        if (movementVector == null)
        {
            return;
        }
        Vector3 direction = movementVector.Value - transform.position;
        direction.y = 0;
        if (direction.sqrMagnitude < 0.1f)
        {
            _controller.Stop();
            movementVector = null;
            return;
        }
        Move(direction, false);
    }

    /// <summary>Steps the character along direction by speed × frame time and faces that way.</summary>
    protected void Move(Vector3 direction, bool forceMove)
    {
        _facingDirection = direction.normalized;
        _controller.Move(_facingDirection, false, false, forceMove, speed * _movementSpeedModifier * Time.deltaTime);
    }

    /// <summary>Turns the character to face its weapon's target, when it has one.</summary>
    protected void lookAtTheNearestTarget()
    {
        PlayerShootingHandler shootingHandler = GetComponent<PlayerShootingHandler>();
        GameObject target = shootingHandler != null ? shootingHandler.getTarget() : null;
        if (target == null || !target.activeInHierarchy)
        {
            return;
        }
        Vector3 direction = target.transform.position - transform.position;
        direction.y = 0;
        if (direction.sqrMagnitude > 0.0001f)
        {
            transform.rotation = Quaternion.LookRotation(direction);
        }
    }

    /// <summary>Stops the character where it stands; with clearTarget it also forgets where it was going.</summary>
    public void stop(bool clearTarget)
    {
        if (_controller != null)
        {
            _controller.Stop();
        }
        if (clearTarget)
        {
            movementVector = null;
        }
    }

    public float getMovementSpeedModifier()
    {
        return _movementSpeedModifier;
    }

    public void setMovementSpeedModifier(float modifier)
    {
        _movementSpeedModifier = modifier;
    }

    /// <summary>Turns tap movement off (the character stays where a skill moves it) or back on.</summary>
    public void setEnabled(bool value)
    {
        enabled = value;
    }
}
