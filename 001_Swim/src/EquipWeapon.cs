/*
 * Skill that swaps the player's weapon. activate sets the configured weapon on the target's
 * shooting handler, and deactivate swaps back to the default weapon; each swap also hides this
 * object.
 */
using UnityEngine;

[System.Serializable]
public class EquipWeapon : Activatable
{
    public WeaponIds weaponId;
    GameObject target;

    public override Vector3[] getSpawnPosition()
    {
        return new Vector3[] { Vector3.zero };
    }

    void changeTargetWeapon(WeaponIds id)
    {
        // Falls back to the level's player when no target is set, and keeps it for later swaps.
        if (target == null)
        {
            target = LevelController.Instance.player;
        }

        PlayerShootingHandler sh = target.GetComponent<PlayerShootingHandler>();

        if (sh)
        {
            sh.setActiveWeapon(ListConfig<WeaponSpecs, WeaponIds>.getSpecs(id));
        }
        else
        {
            Debug.LogWarning("No ShootingHandler set for " + target);
        }

        // Hidden after every swap, including the one made during activate.
        gameObject.SetActive(false);
        
    }

    public override void activate(float end)
    {
        base.activate(end);
        changeTargetWeapon(weaponId);
    }

    public override void deactivate()
    {
        changeTargetWeapon(WeaponIds.WEAPON_PLAYER_DEFAULT);
    }
}
