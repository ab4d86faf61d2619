using System;
using UnityEngine;

/// <summary>The beacon that brings a ghost player into the level.</summary>
public class GhostBeacon : MonoBehaviour
{
    public void setGhostInfo(SessionPlayerGhostData ghostData)
    {
        throw new NotImplementedException("live events: comes with its own issue");
    }
}
