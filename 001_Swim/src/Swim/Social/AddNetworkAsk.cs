/*
 * Asks native code to link a network ID of a given type to the account, with ForceAdd and
 * ForceReplace flags. The native side can report back through three separate static callbacks:
 * completion, a duplicate-network failure, or a conflict with another player. Each callback looks
 * up the pending Ask by AskID and calls its matching instance handler. That handler records which
 * outcome occurred, fills the fields for that case and marks the Ask finished. If the lookup
 * returns null, the callback logs an error and drops the result.
 */
#region

using AOT;
using System;
using System.Runtime.InteropServices;
using Swim.Social.Internal;
using UnityEngine;

#endregion

namespace Swim.Social {
	public class AddNetworkAsk : Ask {
		public AddNetworkAsk() {
		}

		public byte NetworkType { get; set; }
		public string NetworkID { get; set; }
		public bool ForceAdd { get; set; }
		public bool ForceReplace { get; set; }

		protected override void OnExecutionStart() {
			// All three cached callbacks are handed over with the same AskID, so whichever one
			// fires is routed back to this Ask.
			NativeCheckInFunctions.AddNetwork(AskID, NetworkType, Utils.NotNullString(NetworkID),
				ForceAdd, ForceReplace,
				((NativeCheckInFunctions.OnAddNetworkCompleteDelegate) m_cachedCallback_OnAddNetworkComplete),
				((NativeCheckInFunctions.OnAddNetworkFailedDuplicateDelegate)
					m_cachedCallback_OnAddNetworkFailedDuplicate),
				((NativeCheckInFunctions.OnAddNetworkFailedConflictDelegate)
					m_cachedCallback_OnAddNetworkFailedConflict));
		}

		internal void OnAddNetworkComplete(string Label, bool Succeded) {
			Result_CalledDelegateType = CalledDelegateType.Complete;
			Result_Label = Label;
			Result_Succeded = Succeded;
			MarkAsFinished();
		}

		/// <summary>
		/// The NetworkType parameter hides the property; the reported value goes only into
		/// Result_DuplicateNetworkType and the request's NetworkType is left unchanged.
		/// </summary>
		internal void OnAddNetworkFailedDuplicate(string Label, byte NetworkType, bool Succeded) {
			Result_CalledDelegateType = CalledDelegateType.FailedDuplicate;
			Result_Label = Label;
			Result_DuplicateNetworkType = NetworkType;
			Result_Succeded = Succeded;
			MarkAsFinished();
		}

		internal void OnAddNetworkFailedConflict(string Label, SCPlayerData ConflictedPlayer,
			bool Succeded) {
			Result_CalledDelegateType = CalledDelegateType.FailedConflict;
			Result_Label = Label;
			Result_ConflictedPlayer = ConflictedPlayer;
			Result_Succeded = Succeded;
			MarkAsFinished();
		}

		public bool Result_Succeded { get; private set; }
		/// <summary>
		/// Set only by the duplicate handler; after any other outcome it keeps its default value.
		/// </summary>
		public byte Result_DuplicateNetworkType { get; private set; }
		/// <summary>
		/// Set only by the conflict handler; after any other outcome it keeps its default value.
		/// </summary>
		public SCPlayerData Result_ConflictedPlayer { get; private set; }
		/// <summary>
		/// Read this first to know which of the case-specific results above were actually filled.
		/// </summary>
		public CalledDelegateType Result_CalledDelegateType { get; private set; }

		/// <summary>
		/// One value for each native callback this Ask registers.
		/// </summary>
		public enum CalledDelegateType {
			Complete,
			FailedDuplicate,
			FailedConflict
		}

		/// <summary>
		/// Each of the three callbacks is held in its own static field so one delegate instance is
		/// reused for every call.
		/// </summary>
		private static readonly NativeCheckInFunctions.OnAddNetworkCompleteDelegate m_cachedCallback_OnAddNetworkComplete = Callback_OnAddNetworkComplete;

		[MonoPInvokeCallback(typeof(NativeCheckInFunctions.OnAddNetworkCompleteDelegate))]
		private static void Callback_OnAddNetworkComplete(uint AskID,
			[MarshalAs(UnmanagedType.LPStr)] string Label, bool Succeded) {
			var TheAsk = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<AddNetworkAsk>(AskID);
			if (TheAsk == null) {
				Debug.LogError("Callback_OnAddNetworkComplete: Ask not found with id: " + AskID);
			} else {
				TheAsk.OnAddNetworkComplete(Label, Succeded);
			}
		}

		private static readonly NativeCheckInFunctions.OnAddNetworkFailedDuplicateDelegate m_cachedCallback_OnAddNetworkFailedDuplicate = Callback_OnAddNetworkFailedDuplicate;

		[MonoPInvokeCallback(typeof(NativeCheckInFunctions.OnAddNetworkFailedDuplicateDelegate))]
		private static void Callback_OnAddNetworkFailedDuplicate(uint AskID,
			[MarshalAs(UnmanagedType.LPStr)] string Label, byte NetworkType, bool Succeded) {
			var TheAsk = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<AddNetworkAsk>(AskID);
			if (TheAsk == null) {
				Debug.LogError(
					"Callback_OnAddNetworkFailedDuplicate: Ask not found with id: " + AskID);
			} else {
				TheAsk.OnAddNetworkFailedDuplicate(Label, NetworkType, Succeded);
			}
		}

		private static readonly NativeCheckInFunctions.OnAddNetworkFailedConflictDelegate m_cachedCallback_OnAddNetworkFailedConflict = Callback_OnAddNetworkFailedConflict;

		[MonoPInvokeCallback(typeof(NativeCheckInFunctions.OnAddNetworkFailedConflictDelegate))]
		private static void Callback_OnAddNetworkFailedConflict(uint AskID,
			[MarshalAs(UnmanagedType.LPStr)] string Label, IntPtr ConflictedPlayerPointer,
			bool Succeded) {
			// The conflicted player is wrapped from the native pointer before the lookup, so it is
			// built even if the Ask is not found.
			var ConflictedPlayer = new SCPlayerData(ConflictedPlayerPointer);

			var TheAsk = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<AddNetworkAsk>(AskID);
			if (TheAsk == null) {
				Debug.LogError(
					"Callback_OnAddNetworkFailedConflict: Ask not found with id: " + AskID);
			} else {
				TheAsk.OnAddNetworkFailedConflict(Label, ConflictedPlayer, Succeded);
			}
		}
	}
}
