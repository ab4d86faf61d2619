/// <summary>
/// Resource kinds, where RESOURCE_NONE equals zero and RESOURCE_CRYSTAL is the only other member.
/// </summary>
public enum BuildingResourceType
{
	RESOURCE_NONE = 0,
	RESOURCE_CRYSTAL,
}
