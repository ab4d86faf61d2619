/// <summary>
/// Building kinds, with BUILDING_NONE at zero, so a default-initialized value means no building.
/// </summary>
public enum BaseBuildingType
{
	BUILDING_NONE = 0,
	BUILDING_STANDARD_A,
	BUILDING_STANDARD_B,
	BUILDING_STANDARD_C,
	BUILDING_STANDARD_D,
	BUILDING_STANDARD_E,
	BUILDING_STANDARD_F,
	BUILDING_STANDARD_G,
}
