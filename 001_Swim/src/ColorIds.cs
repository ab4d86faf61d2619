/// <summary>
/// Color identifiers with COMMON, RARE, EPIC and GALACTIC at values zero to three, followed by
/// status and trophy entries.
/// </summary>
public enum ColorIds
{
	COLOR_COMMON = 0,
	COLOR_RARE,
	COLOR_EPIC,
	COLOR_GALACTIC,

	COLOR_DEFAULT,
	COLOR_FULL,
	COLOR_ERROR,
	COLOR_EQUIP,
	COLOR_UNEQUIP,
	COLOR_PRICE,
	COLOR_COMPLETED,
	COLOR_TROPHY_BRONZE,
	COLOR_TROPHY_SILVER,
	COLOR_TROPHY_GOLD,
}
