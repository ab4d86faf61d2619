/// <summary>
/// Controller modes; a default-initialized value is MODE_STANDARD because that member equals zero.
/// </summary>
public enum BaseControllerMode
{
	MODE_STANDARD = 0,
	MODE_SPECTATOR,
	MODE_MENU,
}
