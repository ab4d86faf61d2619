/// <summary>
/// Kinds of target; a GearItem aims at the nearest TYPE_HOSTILE one within its throwRange.
/// </summary>
public enum HealthType
{
    TYPE_NONE,
    TYPE_FRIENDLY,
    TYPE_HOSTILE,
    GHOST,
    FLOWER
}
