namespace Swim.Social
{
	/// <summary>
	/// The store a purchase was made in; it is sent to the native side as its int value.
	/// </summary>
	public enum EAppStore
	{
		Unknown = 0,
		GooglePlay = 1,
		AppleAppStore = 2,
		AmazonAppStore = 3
	}
}
