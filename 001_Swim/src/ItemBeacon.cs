using System;
using UnityEngine;

/// <summary>Marks where a dropped item will land.</summary>
public class ItemBeacon : MonoBehaviour
{
    public void init(float skillDelay)
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }
}
