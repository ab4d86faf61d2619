namespace Swim.Social
{
	/// <summary>
	/// Outcome of a server-side receipt verification, cast from the int the native side reports.
	/// </summary>
	public enum EIAPVerificationResult
	{
		Invalid = 0,
		Valid = 1
	}
}
