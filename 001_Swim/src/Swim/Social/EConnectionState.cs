namespace Swim.Social
{
	/// <summary>
	/// The SDK's connection to the server, as the native side reports it.
	/// </summary>
	public enum EConnectionState
	{
		Disconnected = 0,
		Connecting = 1,
		Connected = 2,
		CheckedIn = 3
	}
}
