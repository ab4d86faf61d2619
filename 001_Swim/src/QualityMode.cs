/// <summary>
/// The graphics quality levels, lowest first (QUALITY_LOW is 0).
/// </summary>
public enum QualityMode
{
	QUALITY_LOW = 0,
	QUALITY_MEDIUM,
	QUALITY_HIGH,
}
