using System;
using UnityEngine;

/// <summary>Keeps its object between minDistance and maxDistance of a target.</summary>
public class TargetChaseHandler : MonoBehaviour
{
    public float minDistance;
    public float maxDistance;

    public void setTarget(GameObject target)
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }

    public void setTarget(Vector3 target)
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }

    public float speed;
    public float timeCompensationLimit;
    public float maxTimeCompensation;
    public float maxAngleDelta;
    public float minMovementTime;
    public bool requireLineOfSight;
}
