/*
 * Base for movers toward a target; setTarget does nothing and isMoving returns true unless a
 * subclass overrides them.
 */
using UnityEngine;

public abstract class MovementHandler : MonoBehaviour
{
	public float speed;
	public Vector3? movementVector;

	public abstract bool hasReachedTarget();
	public abstract bool hasTarget();
	public abstract Vector3 getDirectionVector();
	public abstract float getTimeToTarget();

	public virtual void setTarget(GameObject targe) { }

	public virtual void setTarget(Vector3 target) { }

	public virtual bool isMoving() { return true; }
}
