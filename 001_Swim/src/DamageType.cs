/// <summary>
/// Kinds of damage; TYPE_DEFAULT is 0, the value of an unset field.
/// </summary>
public enum DamageType
{
    TYPE_DEFAULT,
    TYPE_NORMAL,
    TYPE_CRITICAL,
    TYPE_CHARGE,
    TYPE_POISON,
    TYPE_HEAL
}
