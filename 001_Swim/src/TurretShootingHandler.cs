using UnityEngine;

/// <summary>
/// A turret's weapon: an AttackHandler whose rotatedTransform turns toward the target and whose
/// bullets leave from the first bullet spawn. A custom multiplier scales its damage.
/// </summary>
public class TurretShootingHandler : AttackHandler
{
    public Transform rotatedTransform;
    public Transform[] bulletSpawns;

    private float _customDamageMultiplier = 1f;

    protected virtual void Awake()
    {
        if (rotatedTransform == null)
        {
            rotatedTransform = transform;
        }
    }

    /// <summary>True while a shot is under way.</summary>
    public bool isFiring()
    {
        return isAttacking();
    }

    public override float getDamage()
    {
        return base.getDamage() * _customDamageMultiplier;
    }

    protected override Transform getAimedTransform()
    {
        return rotatedTransform != null ? rotatedTransform : transform;
    }

    protected override Vector3 getBulletSpawnPosition()
    {
        return bulletSpawns != null && bulletSpawns.Length > 0 ? bulletSpawns[0].position : base.getBulletSpawnPosition();
    }

    public float GetCustomDamagerMultiplier()
    {
        return _customDamageMultiplier;
    }

    public void SetCustomDamageMultiplier(float amount)
    {
        _customDamageMultiplier = amount;
    }
}
