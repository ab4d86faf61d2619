using System;
using UnityEngine;

/// <summary>Keeps its object between minDistance and maxDistance of a target.</summary>
public class TargetChaseHandler : MonoBehaviour
{
    public float minDistance;
    public float maxDistance;

    private GameObject _target;
    private Vector3? _targetPosition;

    public void setTarget(GameObject target)
    {
        _target = target;
        _targetPosition = null;
    }

    public void setTarget(Vector3 target)
    {
        _target = null;
        _targetPosition = target;
    }
}
