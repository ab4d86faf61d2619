/// <summary>
/// The unit of a build, grind or craft duration; BaseController.TimeUnitToSeconds gives its length.
/// </summary>
public enum TimeUnit
{
	TIMEUNIT_SECOND = 0,
	TIMEUNIT_MINUTE,
	TIMEUNIT_HOUR,
	TIMEUNIT_DAY,
}
