using System;
using UnityEngine;

/// <summary>The in-mission counter of crystals collected.</summary>
public class CrystalsGameplayHandler : MonoBehaviour
{
    public void AddCrystalsIfCollected()
    {
        throw new NotImplementedException("missions: comes with its own issue");
    }
}
