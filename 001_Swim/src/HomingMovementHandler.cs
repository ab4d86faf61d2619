using UnityEngine;

/// <summary>
/// Moves its object forward at speed, turning toward the target at AngularSpeed degrees per second
/// while the target is within MaxHomingAngle degrees of its heading.
/// </summary>
public class HomingMovementHandler : MonoBehaviour
{
    public GameObject target;
    public float speed;
    public float AngularSpeed;
    public float MaxHomingAngle;

    private void Update()
    {
        Vector3 toTarget = target.transform.position - transform.position;
        toTarget.y = 0;
        Vector3 heading = transform.forward;
        heading.y = 0;

        if (toTarget != Vector3.zero && Vector3.Angle(heading, toTarget) <= MaxHomingAngle)
        {
            heading = Vector3.RotateTowards(heading, toTarget, AngularSpeed * Mathf.Deg2Rad * Time.deltaTime, 0f);
            transform.rotation = Quaternion.LookRotation(heading);
        }

        transform.position += heading.normalized * speed * Time.deltaTime;
    }
}
