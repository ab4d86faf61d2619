/// <summary>
/// Slot type enum with a single member, TYPE_STANDARD, equal to zero.
/// </summary>
public enum BaseSlotType
{
	TYPE_STANDARD = 0,
}
