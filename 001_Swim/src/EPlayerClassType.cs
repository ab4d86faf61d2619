/// <summary>
/// Pioneer classes. A class's value is its index among the pioneer classes (the game casts the
/// equipped class index to this type); PLAYER_CLASS_UNASSIGNED marks a skill open to every class.
/// </summary>
public enum EPlayerClassType
{
    PLAYER_CLASS_UNASSIGNED = -1,
    PLAYER_CLASS_STANDARD = 0,
    PLAYER_CLASS_LIGHT = 1,
    PLAYER_CLASS_HEAVY = 2
}
