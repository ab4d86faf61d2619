/*
 * Declares the SocialSDKWrapper entry points for check-in, linked networks, check-out and player
 * state. CheckIn, CheckOut and the auto check-in calls take no callback. AddNetwork, RemoveNetwork
 * and SetState take an AskID plus callback delegates. The answer comes back through those
 * delegates carrying the same AskID, so the pending ask can be found.
 */
using System;
using System.Runtime.InteropServices;

namespace Swim.Social.Internal
{
	using BridgeObjectID = UInt32;

	class NativeCheckInFunctions
	{
		[DllImport("SocialSDKWrapper", EntryPoint = "CheckIn")]
		public extern static void CheckIn([MarshalAs(UnmanagedType.LPStr)] string WithUserName);

		[DllImport("SocialSDKWrapper", EntryPoint = "CheckInWithNetwork")]
		public extern static void CheckInWithNetwork(byte NetworkTypeForCheckin, [MarshalAs(UnmanagedType.LPStr)] string NetworkIdForCheckin, string WithUserName);
		
		[DllImport("SocialSDKWrapper", EntryPoint = "SetupAutoCheckIn")]
		public extern static void SetupAutoCheckIn(byte NetworkTypeForCheckin, [MarshalAs(UnmanagedType.LPStr)] string NetworkIdForCheckin);

		[DllImport("SocialSDKWrapper", EntryPoint = "DisableAutoCheckIn")]
		public extern static void DisableAutoCheckIn();

		/// <summary>
		/// AddNetwork reports through one of three callbacks: plain completion, a duplicate failure
		/// that adds the network type, or a conflict failure that passes a pointer to the
		/// conflicting player.
		/// </summary>
		public delegate void OnAddNetworkCompleteDelegate(BridgeObjectID AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, bool Succeded);
		public delegate void OnAddNetworkFailedDuplicateDelegate(BridgeObjectID AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, byte NetworkType, bool Succeded);
		public delegate void OnAddNetworkFailedConflictDelegate(BridgeObjectID AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, IntPtr ConflictedPlayerPointer, bool Succeded);
		
		/// <summary>
		/// ForceAdd and ForceReplace go straight to native code. Each delegate passed must stay
		/// referenced until its callback fires, or the runtime may collect it.
		/// </summary>
		[DllImport("SocialSDKWrapper", EntryPoint = "AddNetwork")]
		public extern static void AddNetwork(BridgeObjectID AskID, byte NetworkTypeToAdd, [MarshalAs(UnmanagedType.LPStr)] string NetworkIdToAdd, bool ForceAdd, bool ForceReplace, OnAddNetworkCompleteDelegate Delegate, OnAddNetworkFailedDuplicateDelegate FailedDelegateDuplicate, OnAddNetworkFailedConflictDelegate FailedDelegateConflict);

		public delegate void OnRemoveNetworkCompleteDelegate(BridgeObjectID AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, bool Succeded);

		/// <summary>
		/// Here the network type is an int, while the check-in and AddNetwork calls pass it as a
		/// byte.
		/// </summary>
		[DllImport("SocialSDKWrapper", EntryPoint = "RemoveNetwork")]
		public static extern void RemoveNetwork(BridgeObjectID AskID, int NetworkTypeToRemove, [MarshalAs(UnmanagedType.LPStr)]string NetworkIdToRemove, OnRemoveNetworkCompleteDelegate Delegate);

		[DllImport("SocialSDKWrapper", EntryPoint = "CheckOut")]
		public extern static void CheckOut();

		/// <summary>
		/// Returns a raw native pointer, and the caller must read it.
		/// </summary>
		[DllImport("SocialSDKWrapper", EntryPoint = "GetNetworks")]
		public extern static IntPtr GetNetworks();

		public delegate void OnSetStateCompleteDelegate(BridgeObjectID AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, bool Succeded);

		/// <summary>
		/// The state string comes last, after the callback delegate, in native parameter order.
		/// </summary>
		[DllImport("SocialSDKWrapper", EntryPoint = "SetState")]
		public static extern void SetState(BridgeObjectID AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, OnSetStateCompleteDelegate Delegate, [MarshalAs(UnmanagedType.LPStr)]string State);
	}
}
