namespace Swim.Social
{
	/// <summary>
	/// The store a purchase was made in; it is sent to the native side as its int value.
	/// </summary>
	public enum EAppStore
	{
	}
}
