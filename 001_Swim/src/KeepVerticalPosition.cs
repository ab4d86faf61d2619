/*
 * Each frame resets world Y to TargetYPosition whenever it drifts over 0.0001, keeping X and Z.
 */
using UnityEngine;

public class KeepVerticalPosition : MonoBehaviour
{
    public float TargetYPosition;

    protected virtual void Update()
    {
        if (Mathf.Abs(transform.position.y - TargetYPosition) > 0.0001f)
            transform.position = new Vector3(transform.position.x, TargetYPosition, transform.position.z);
    }
}
