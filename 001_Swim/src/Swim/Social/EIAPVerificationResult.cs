namespace Swim.Social
{
	/// <summary>
	/// Outcome of a server-side receipt verification, cast from the int the native side reports.
	/// </summary>
	public enum EIAPVerificationResult
	{
	}
}
