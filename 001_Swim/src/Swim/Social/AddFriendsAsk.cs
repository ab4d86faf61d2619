/*
 * Asks native code to add friends for a list of account IDs and completes when a native callback
 * returns with the same AskID. OnExecutionStart copies the IDs into an array and substitutes an
 * empty-pointer DataArray when Networks is null. It then passes the static cached delegate. The
 * callback wraps the returned pointer, looks up the pending Ask by ID, and either logs an error or
 * stores the results and marks the Ask finished.
 */
#region

using AOT;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Swim.Social.Internal;
using UnityEngine;

#endregion

namespace Swim.Social {
	public class AddFriendsAsk : Ask {
		public AddFriendsAsk() {
			AccountIDs = new List<int>();
		}

		public string Label { get; set; }
		public List<int> AccountIDs { get; private set; }
		public DataArray<SCNetworkData> Networks { get; set; }

		protected override void OnExecutionStart() {
			// The list is copied and its count passed alongside, so the native side gets a plain
			// array plus its length.
			var NetworkIDArray = AccountIDs.ToArray();

			if (Networks == null) {
				Networks = new DataArray<SCNetworkData>(IntPtr.Zero);
			}

			NativeFriendsFunctions.AddFriends(AskID, Utils.NotNullString(Label),
				m_cachedCallback_OnAddFriendsComplete, NetworkIDArray,
				AccountIDs.Count, Networks);
		}

		internal void OnAddFriendsComplete(string Label, DataArray<SCPlayerData> FriendsArray,
			bool Succeded) {
			Result_Label = Label;
			Result_Succeded = Succeded;
			Result_Friends = FriendsArray;
			MarkAsFinished();
		}

		public DataArray<SCPlayerData> Result_Friends { get; private set; }
		public bool Result_Succeded { get; private set; }

		private static readonly NativeFriendsFunctions.OnAddFriendsCompleteDelegate m_cachedCallback_OnAddFriendsComplete = Callback_OnAddFriendsComplete;

		/// <summary>
		/// Marked for AOT platforms so native code can call this static method; Label arrives as an
		/// ANSI C string and AskID routes it back to the right instance.
		/// </summary>
		[MonoPInvokeCallback(typeof(NativeFriendsFunctions.OnAddFriendsCompleteDelegate))]
		private static void Callback_OnAddFriendsComplete(uint AskID,
			[MarshalAs(UnmanagedType.LPStr)] string Label, IntPtr FriendsArrayPtr, bool Succeded) {
			// The pointer is wrapped before the lookup, so the wrapper is created even when no
			// matching Ask exists.
			var FriendsArray = new DataArray<SCPlayerData>(FriendsArrayPtr);

			var TheAsk = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<AddFriendsAsk>(AskID);
			if (TheAsk == null) {
				Debug.LogError("Callback_OnAddFriendsComplete: Ask not found with id: " + AskID);
			} else {
				TheAsk.OnAddFriendsComplete(Label, FriendsArray, Succeded);
			}
		}
	}
}
