namespace Swim.Social
{
	/// <summary>
	/// Which profile a sign-in with a network identity keeps: the one of the account linked to the
	/// identity on the server, or the player's local one (the identity is linked to its account).
	/// </summary>
	public enum LoginType
	{
		ContinueWithRemoteProfile,
		ContinueWithLocalProfile
	}
}
