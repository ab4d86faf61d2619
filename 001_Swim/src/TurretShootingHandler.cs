using UnityEngine;

/// <summary>A turret's weapon.</summary>
public class TurretShootingHandler : MonoBehaviour
{
    private float _customDamageMultiplier = 1f;

    public float GetCustomDamagerMultiplier()
    {
        return _customDamageMultiplier;
    }

    public void SetCustomDamageMultiplier(float amount)
    {
        _customDamageMultiplier = amount;
    }
}
