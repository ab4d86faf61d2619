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

    // Part of the maximum health (0..1) the player gets back for each enemy it kills with its weapon.
    public float lifeleechHealthPart;

    /// <summary>Heals the player by lifeleechHealthPart of its maximum health.</summary>
    public void ActivateLifeleech()
    {
        if (lifeleechHealthPart > 0f && !isDead())
        {
            getHit(Vector3.zero, -lifeleechHealthPart * getMaxHealth(), DamageType.TYPE_HEAL, gameObject);
        }
    }

    /// <summary>The local player's hits also lower the session's lowest health.</summary>
    public override void getHit(Vector3 force, float damage, DamageType type, GameObject attacker, bool isDamageFromGear = false, string sourceId = "")
    {
        base.getHit(force, damage, type, attacker, isDamageFromGear, sourceId);
        if (LevelController.Instance != null && gameObject == LevelController.Instance.player)
        {
            GameData.Instance.recordPlayerHealthPercentage(getHealthPercentage() * 100f);
        }
    }
}
