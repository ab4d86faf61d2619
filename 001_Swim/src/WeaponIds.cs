/// <summary>
/// The player's weapons. The values are continuous from 0: each one is the index of its entry in
/// the weapon list (Resources/Config/Lists/WeaponSpecs.json).
/// </summary>
public enum WeaponIds
{
    WEAPON_PLAYER_DEFAULT,
    WEAPON_PLAYER_FLAMER,
    WEAPON_PLAYER_SHOTGUN,
    WEAPON_PLAYER_LASER_GUN,
    WEAPON_PLAYER_TESLA_GUN,
    WEAPON_PLAYER_HAND_CANNON,
    WEAPON_PLAYER_MACHINE_GUN,
    WEAPON_PLAYER_PLASMA_EMITTER,
    WEAPON_PLAYER_RAY_GUN,
    WEAPON_PLAYER_PULSE_CARBINE,
    WEAPON_PLAYER_ENERGY_SHOTGUN
}
