/*
 * Sends one Redis command, with a key and string arguments, through the SocialSDKWrapper native
 * library. The callback receives the AskID and Label, raw result strings, an error code and a
 * success flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Swim.Social.Internal
{
	internal class NativeRedisFunctions
	{
		[DllImport ("SocialSDKWrapper")]
		public static extern void RedisCommandInvoke(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, RedisCommandInvokeDelegate Delegate, int RedisID, [MarshalAs(UnmanagedType.LPStr)]string Command, [MarshalAs(UnmanagedType.LPStr)]string Key, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr)] string[] Arguments, int ArgumentsCount);

		public delegate void RedisCommandInvokeDelegate(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, System.IntPtr ResultStrings, int ErrorCode, bool Succeded);
	}
}
