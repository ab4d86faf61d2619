namespace Swim.Social
{
	/// <summary>
	/// Outcome of a profanity check, cast from the int the native side reports.
	/// </summary>
	public enum EProfanityCheckResult
	{
		Clean = 0,
		ContainsProfanity = 1
	}
}
