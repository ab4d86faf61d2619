using System;
using UnityEngine;

/// <summary>The circle on the ground that a player stands in to work an objective.</summary>
public class ObjectiveCircle : MonoBehaviour
{
    public bool isActivated()
    {
        throw new NotImplementedException("missions: comes with its own issue");
    }

    public void SetEnableCircle(bool enable)
    {
        throw new NotImplementedException("missions: comes with its own issue");
    }

    public void Shrink()
    {
        throw new NotImplementedException("missions: comes with its own issue");
    }

    public void Shrink(float radius)
    {
        throw new NotImplementedException("missions: comes with its own issue");
    }
}
