using System;
using UnityEngine;

/// <summary>The player's health: a HealthHandler with the player's own effects.</summary>
public class PlayerHealthHandler : HealthHandler
{
    /// <summary>Whether the screen's low-health effect shows for this player (ghosts have none).</summary>
    public bool lowHPEffectEnabled = true;

    public void disableLowHPEffect()
    {
        lowHPEffectEnabled = false;
    }

    public void ActivateLifeleech()
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }
}
