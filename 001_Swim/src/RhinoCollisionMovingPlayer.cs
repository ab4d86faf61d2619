using UnityEngine;

/// <summary>
/// The recoil of a player hit by a charging boss: pushes it along MovementDirection at MovementSpeed
/// for MovementTime seconds, then removes itself.
/// </summary>
public class RhinoCollisionMovingPlayer : MonoBehaviour
{
    public Vector3 MovementDirection;
    public float MovementTime;
    public float MovementSpeed;

    private void Update()
    {
        float step = Mathf.Min(Time.deltaTime, MovementTime);
        transform.position += MovementDirection * MovementSpeed * step;
        MovementTime -= step;
        if (MovementTime <= 0)
        {
            Destroy(this);
        }
    }
}
