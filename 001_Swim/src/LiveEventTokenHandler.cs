using System;
using UnityEngine;

/// <summary>Shows one kind of card token a live event's chest gives and its chance.</summary>
public class LiveEventTokenHandler : MonoBehaviour
{
    public void SetUp(PriceListIds typeId, int percentage)
    {
        throw new NotImplementedException("live events: comes with its own issue");
    }
}
