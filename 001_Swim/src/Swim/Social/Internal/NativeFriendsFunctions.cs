/*
 * Binds friend-list operations of the SocialSDKWrapper native library. AddFriends, RemoveFriends
 * and GetFriends are one-shot requests tagged with an AskID and Label. The three Register calls
 * attach listeners for a friend going online, going offline or changing state. One-shot callbacks
 * receive the AskID and Label with a success flag, and AddFriends and GetFriends also receive a
 * raw pointer to a native friends array that managed code decodes itself.
 */
using System;
using System.Runtime.InteropServices;

namespace Swim.Social.Internal
{
	internal class NativeFriendsFunctions
	{
		/// <summary>
		/// AccountIDsCount must equal AccountIDs.Length, because LPArray marshalling passes only a
		/// pointer to the first element and native code has no other way to learn the length; a
		/// count larger than the array makes native code read past its end.
		/// </summary>
		[DllImport ("SocialSDKWrapper")]
		public static extern void AddFriends(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, OnAddFriendsCompleteDelegate Delegate, [MarshalAs(UnmanagedType.LPArray)] int[] AccountIDs, int AccountIDsCount, BaseDataArray NetworkDataArray);

		[DllImport ("SocialSDKWrapper")]
		public static extern void RemoveFriends(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, OnRemoveFriendsCompleteDelegate Delegate, [MarshalAs(UnmanagedType.LPArray)] int[] AccountIDs, int AccountIDsCount);
		
		[DllImport ("SocialSDKWrapper")]
		public static extern void GetFriends(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, OnGetFriendsCompleteDelegate Delegate);

		/// <summary>
		/// Listeners take a Label but no AskID, so their callbacks carry the Label and an AccountID
		/// but no request id; a registered delegate must stay referenced as long as native code can
		/// call it.
		/// </summary>
		[DllImport ("SocialSDKWrapper")]
		public static extern void RegisterFriendBecameOnline([MarshalAs(UnmanagedType.LPStr)]string Label, OnFriendBecameOnlineCompleteDelegate Delegate);

		[DllImport ("SocialSDKWrapper")]
		public static extern void RegisterFriendBecameOffline([MarshalAs(UnmanagedType.LPStr)]string Label, OnFriendBecameOfflineCompleteDelegate Delegate);
		
		[DllImport ("SocialSDKWrapper")]
		public static extern void RegisterFriendStateModified([MarshalAs(UnmanagedType.LPStr)]string Label, OnFriendStateModifiedCompleteDelegate Delegate);

		public delegate void OnAddFriendsCompleteDelegate(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, System.IntPtr FriendsArrayPtr, bool Succeded);

		public delegate void OnRemoveFriendsCompleteDelegate(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, bool Succeded);
		public delegate void OnGetFriendsCompleteDelegate(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, System.IntPtr FriendsArrayPtr, bool Succeded);
		
		public delegate void OnFriendBecameOnlineCompleteDelegate([MarshalAs(UnmanagedType.LPStr)]string Label, int AccountID, bool Succeded);

		public delegate void OnFriendBecameOfflineCompleteDelegate([MarshalAs(UnmanagedType.LPStr)]string Label, int AccountID, bool Succeded);

		public delegate void OnFriendStateModifiedCompleteDelegate([MarshalAs(UnmanagedType.LPStr)]string Label, int AccountID, [MarshalAs(UnmanagedType.LPStr)] string NewState, bool Succeded);
	}
}
