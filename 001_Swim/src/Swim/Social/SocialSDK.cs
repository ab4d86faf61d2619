using Swim.Social.Internal;

namespace Swim.Social
{
	/// <summary>
	/// Entry point of the SDK. It owns the pending asks, so the static native callbacks can find
	/// the ask that a reply belongs to through SocialSDK.Instance.Asks.
	/// </summary>
	public class SocialSDK
	{
		private static SocialSDK instance = null;

		/// <summary>
		/// Created on first use, so a callback never finds it missing.
		/// </summary>
		public static SocialSDK Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new SocialSDK();
				}
				return instance;
			}
		}

		/// <summary>
		/// Every ask is registered here before its native request is made, and removed again by
		/// the callback that answers it.
		/// </summary>
		internal AskManager Asks { get; private set; }

		private SocialSDK()
		{
			Asks = new AskManager();
		}

		/// <summary>
		/// A new ask of type T, registered so that its callback finds it; the caller sets its inputs and starts it.
		/// </summary>
		public T CreateAsk<T>() where T : Ask, new()
		{
			return Asks.CreateAsk<T>();
		}
	}
}
