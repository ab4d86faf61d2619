using System;
using System.Runtime.InteropServices;
using AOT;
using Swim.Social.Internal;

namespace Swim.Social
{
	/// <summary>
	/// Fetches the current player's friends as player data.
	/// </summary>
	public class GetFriendsAsk : Ask
	{
		public string Label { get; set; } = null;
		public DataArray<SCPlayerData> Result_Friends { get; private set; }
		public bool Result_Succeded { get; private set; }

		/// <summary>
		/// Static reference keeps the delegate alive for the native layer.
		/// </summary>
		private static NativeFriendsFunctions.OnGetFriendsCompleteDelegate m_cachedCallback_OnGetFriendsComplete = Callback_OnGetFriendsComplete;

		protected override void OnExecutionStart()
		{
			NativeFriendsFunctions.GetFriends(AskID, Utils.NotNullString(Label), m_cachedCallback_OnGetFriendsComplete);
		}

		/// <summary>
		/// Called by other Callback methods to get things set on the native side, and so the ask knows its done waiting.
		/// </summary>
		internal void OnGetFriendsComplete(string Label, DataArray<SCPlayerData> FriendsArray, bool Succeded)
		{
			Result_Label = Label;
			Result_Succeded = Succeded;
			Result_Friends = FriendsArray;
			MarkAsFinished();
		}

		/// <summary>
		/// This method is called by the native side when a "Get Friends" ask has completed.
		/// </summary>
		[MonoPInvokeCallback(typeof(NativeFriendsFunctions.OnGetFriendsCompleteDelegate))]
		private static void Callback_OnGetFriendsComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, System.IntPtr FriendsArrayPtr, bool Succeded)
		{
			// The native pointer is wrapped before the lookup, whether or not the ask is found.
			DataArray<SCPlayerData> FriendsArray = new DataArray<SCPlayerData>(FriendsArrayPtr);
			// Lookup removes the ask, so repeated callbacks for the ID only log.
			GetFriendsAsk Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<GetFriendsAsk>(AskID);
			if (Ask == null)
			{
				UnityEngine.Debug.LogError("Callback_OnGetFriendsComplete: Ask not found with id: " + AskID);
			}
			else
			{
				Ask.OnGetFriendsComplete(Label, FriendsArray, Succeded);
			}
		}
	}
}
