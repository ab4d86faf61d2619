/*
 * Sends a list of account IDs to native code for friend removal and records whether it succeeded.
 * Callers fill AccountIDs before execution. The static callback finds the ask by ID, removes it
 * from the manager and finishes it.
 */
using AOT;
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Collections.Generic;

namespace Swim.Social
{
	public class RemoveFriendsAsk : Ask
	{
		public string Label { get; set; }
		/// <summary> The AccountIDs of the friends that are about to be removed </summary>
		public List<int> AccountIDs { get; private set; }

		public RemoveFriendsAsk()
		{
			AccountIDs = new List<int>();
		}

		protected override void OnExecutionStart()
		{
			// The list is copied into an array at start, so IDs added later are not sent. The
			// count passed with it always equals the array length. An empty list sends an empty
			// array with a count of zero.
			int[] AccountIDsArray = AccountIDs.ToArray();
			Internal.NativeFriendsFunctions.RemoveFriends(AskID, Internal.Utils.NotNullString(Label), m_cachedCallback_OnRemoveFriendsComplete, AccountIDsArray, AccountIDs.Count);
		}
		internal void OnRemoveFriendsComplete(string Label, bool Succeded)
		{
			Result_Label = Label;
			Result_Succeded = Succeded;
			MarkAsFinished();
		}

		/// <summary> Whether we succeded removing friends </summary>
		public bool Result_Succeded { get; private set; }

		#region Callbacks
		private static readonly Internal.NativeFriendsFunctions.OnRemoveFriendsCompleteDelegate m_cachedCallback_OnRemoveFriendsComplete = Callback_OnRemoveFriendsComplete;

		/// <summary>
		/// Marked so native code can call this static method in AOT builds. An unknown AskID is
		/// only logged.
		/// </summary>
		[MonoPInvokeCallback(typeof(Internal.NativeFriendsFunctions.OnRemoveFriendsCompleteDelegate))]
		static void Callback_OnRemoveFriendsComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, bool Succeded)
		{
			RemoveFriendsAsk Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<RemoveFriendsAsk>(AskID);
			if (Ask == null)
			{
				Debug.LogError("Callback_OnRemoveFriendsComplete: Ask not found with id: " + AskID);
			}
			else
			{
				Ask.OnRemoveFriendsComplete(Label, Succeded);
			}
		}
		#endregion
	}
}
