using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's weapon: an AttackHandler that fires the active weapon's pooled bullets. A ghost's
/// weapon fires on its own at the target its AI sets (auto attack); the human player's weapon aims
/// at the nearest of the other side in range (hostiles, or in versus, where the player is the
/// hostile, the ghosts) and fires one shot per tap of the attack button. A bullet carries its
/// shooter's side; a coop teammate (FLOWER) is on the player's side and fires friendly bullets.
/// Each shot heats the weapon; an overheated weapon does not fire until it has cooled below the
/// limit.
/// </summary>
public class PlayerShootingHandler : AttackHandler
{
    /// <summary>How hot the weapon is and the temperature at which it overheats.</summary>
    [Serializable]
    public class OverheatHandler
    {
        public float WeaponTemperature;
        public float OverheatWeaponTemperature;
        // Temperature each shot adds, and degrees lost per second.
        public float HeatPerShot;
        public float CoolingPerSecond;
    }

    public GameObject targetingIndicatorPrefab;
    public Button attackButton;
    public OverheatHandler _overheatHandler = new OverheatHandler();
    // How far ahead of the shooter, toward its target, a shot starts (the muzzle): past its body and the bullet's
    // own size, so a bullet of another side than its shooter's (a teammate's) does not end on the shooter.
    public float muzzleDistance;

    private WeaponSpecs _activeWeapon;
    private bool _autoAttack;
    private bool _attackRequested;
    private float _customDamageMultiplier = 1f;
    private HealthHandler _healthHandler;

    protected override void Start()
    {
        base.Start();
        _healthHandler = GetComponent<HealthHandler>();
        if (_activeWeapon == null)
        {
            _activeWeapon = GameData.Instance.getActiveWeapon();
        }
        if (attackButton != null)
        {
            attackButton.onClick.AddListener(attackButtonPressed);
        }
    }

    protected override void Update()
    {
        if (_overheatHandler.WeaponTemperature > 0f)
        {
            _overheatHandler.WeaponTemperature = Mathf.Max(0f, _overheatHandler.WeaponTemperature - _overheatHandler.CoolingPerSecond * Time.deltaTime);
        }

        if (!_autoAttack)
        {
            HealthType enemyType = _healthHandler != null && _healthHandler.type == HealthType.TYPE_HOSTILE ? HealthType.GHOST : HealthType.TYPE_HOSTILE;
            _target = LevelInfo.Instance != null ? LevelInfo.Instance.findClosestPriorityAdjusted(transform.position, false, enemyType, getRange()) : null;
        }

        bool overheated = _overheatHandler.OverheatWeaponTemperature > 0f && _overheatHandler.WeaponTemperature >= _overheatHandler.OverheatWeaponTemperature;
        if ((_autoAttack || _attackRequested) && !overheated)
        {
            base.Update();
        }
        _attackRequested = false;
    }

    private void attackButtonPressed()
    {
        _attackRequested = true;
        GameData.Instance.recordAttackButtonUse();
    }

    /// <summary>Fires the active weapon's bullet at the target and heats the weapon.</summary>
    public override System.Collections.IEnumerator delayedAttack()
    {
        yield return new WaitForSeconds(_contactDelay);
        if (_attackTarget == null || !_attackTarget.activeInHierarchy)
        {
            yield break;
        }
        fireAt(_attackTarget, getDamage() * dmgModifier);
        _overheatHandler.WeaponTemperature += _overheatHandler.HeatPerShot;
        if (LevelController.Instance != null && gameObject == LevelController.Instance.player)
        {
            GameData.Instance.recordShotFromGun();
        }
        if (attackCallback != null)
        {
            attackCallback.Invoke();
        }
    }

    protected override Vector3 getBulletSpawnPosition()
    {
        Vector3 ahead = _attackTarget.transform.position - transform.position;
        ahead.y = 0f;
        return base.getBulletSpawnPosition() + ahead.normalized * muzzleDistance;
    }

    protected override GameObject getBullet()
    {
        GameObject bullet = _activeWeapon == null ? null : ListConfig<WeaponSpecs, WeaponIds>.getFromPool(_activeWeapon.id);
        if (bullet != null && _healthHandler != null)
        {
            bullet.GetComponent<BulletHandler>().type = _healthHandler.type == HealthType.FLOWER ? HealthType.TYPE_FRIENDLY : _healthHandler.type;
        }
        return bullet;
    }

    public void setActiveWeapon(WeaponSpecs weapon)
    {
        _activeWeapon = weapon;
    }

    public void setAutoAttack(bool autoAttack)
    {
        _autoAttack = autoAttack;
    }

    public override float getDamage()
    {
        return base.getDamage() * _customDamageMultiplier;
    }

    public float GetCustomDamagerMultiplier()
    {
        return _customDamageMultiplier;
    }

    public void SetCustomDamageMultiplier(float multiplier)
    {
        _customDamageMultiplier = multiplier;
    }

    public override string GetWeaponSkillID()
    {
        return _activeWeapon != null && _activeWeapon.WeaponSkill != null ? _activeWeapon.WeaponSkill.Id : string.Empty;
    }

    public bool isInAttackRange()
    {
        return isInAttackRange(_target);
    }
}
