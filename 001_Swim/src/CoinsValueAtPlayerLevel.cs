using System;
using UnityEngine;

/// stores probability of which coin appears as the player level increases
[System.Serializable]
public class CoinsValueAtPlayerLevel
{ 
    /// <summary>
    /// Each entry applies from this player level; [System.Serializable] exposes the fields to the
    /// editor.
    /// </summary>
    public int PlayerLevel;

    /// <summary>
    /// Relative weights, not guaranteed to sum to one.
    /// </summary>
    public float SmallCoinFrequency;
    public float MediumCoinFrequency;
    public float LargeCoinFrequency;
}
