/*
 * Binds messaging calls of the SocialSDKWrapper native library: fetching, deleting and sending
 * messages as AskID and Label requests, and registering a listener for incoming messages. Fetch
 * results and listener messages arrive as raw native pointers. Delete and send callbacks carry
 * only the AskID, Label and success flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Swim.Social.Internal
{
	internal class NativeMessageFunctions
	{
		[DllImport ("SocialSDKWrapper")]
		public static extern void GetMessages(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, SCOnGetMessagesCompleteDelegate Delegate);

		[DllImport ("SocialSDKWrapper")]
		public static extern void DeleteMessages(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, SCOnDeleteMessagesCompleteDelegate Delegate);

		/// <summary>
		/// SendMessages puts AccountIDs before Label, unlike the other calls here, so argument
		/// order must follow this declaration; AccountIDsCount must match the array length because
		/// only a pointer is passed.
		/// </summary>
		[DllImport ("SocialSDKWrapper")]
		public static extern void SendMessages(uint AskID, [MarshalAs(UnmanagedType.LPArray)] int[] AccountIDs, int AccountIDsCount, [MarshalAs(UnmanagedType.LPStr)]string Label, SCOnSendMessagesCompleteDelegate Delegate, BaseDataArray Messages);

		[DllImport("SocialSDKWrapper")]
		public static extern void SendMessagesToFriends(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, SCOnSendMessagesCompleteDelegate Delegate, BaseDataArray Messages);

		[DllImport ("SocialSDKWrapper")]
		public static extern void RegisterGetMessagesListener([MarshalAs(UnmanagedType.LPStr)]string Label, OnGetMessagesListenerCompleteDelegate Delegate);

		public delegate void SCOnGetMessagesCompleteDelegate(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, System.IntPtr MessagesArray, bool Succeded);
		public delegate void SCOnDeleteMessagesCompleteDelegate(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, bool Succeded);
		public delegate void SCOnSendMessagesCompleteDelegate(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, bool Succeded);
		public delegate void OnGetMessagesListenerCompleteDelegate([MarshalAs(UnmanagedType.LPStr)]string Label, System.IntPtr MessagePtr, bool Succeded);
	}
}
