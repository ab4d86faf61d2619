using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's weapon: its target, range, damage and overheating.
/// </summary>
public class PlayerShootingHandler : MonoBehaviour
{
    /// <summary>How hot the weapon is and the temperature at which it overheats.</summary>
    [Serializable]
    public class OverheatHandler
    {
        public float WeaponTemperature;
        public float OverheatWeaponTemperature;
    }

    public GameObject targetingIndicatorPrefab;
    public Button attackButton;
    public OverheatHandler _overheatHandler = new OverheatHandler();

    private GameObject _target;
    private float _customDamageMultiplier = 1f;
    private WeaponSpecs _activeWeapon;

    public GameObject getTarget()
    {
        return _target;
    }

    public void setTarget(GameObject target)
    {
        _target = target;
    }

    public float GetCustomDamagerMultiplier()
    {
        return _customDamageMultiplier;
    }

    public void SetCustomDamageMultiplier(float multiplier)
    {
        _customDamageMultiplier = multiplier;
    }

    public void setActiveWeapon(WeaponSpecs weapon)
    {
        _activeWeapon = weapon;
    }

    public void setAutoAttack(bool autoAttack)
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }

    public float getRange()
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }

    public float getDamage()
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }

    public bool isInAttackRange()
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }

    public bool isInAttackRange(GameObject target)
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }
}
