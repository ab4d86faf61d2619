namespace Swim.Social
{
	/// <summary>
	/// The store a purchase was made in; it is sent to the native side as its int value. The names are
	/// those a Unity IAP receipt gives as its "Store".
	/// </summary>
	public enum EAppStore
	{
		Unknown = 0,
		GooglePlay = 1
	}
}
