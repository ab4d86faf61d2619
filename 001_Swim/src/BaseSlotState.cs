/// <summary>
/// Slot states; STATE_EMPTY is zero, so a default-initialized slot state reads as empty.
/// </summary>
public enum BaseSlotState
{
	STATE_EMPTY = 0,
	STATE_BUILDING,
	STATE_CANCELED,
	STATE_COMPLETE,
}
