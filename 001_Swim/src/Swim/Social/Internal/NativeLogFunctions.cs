/*
 * Hands native SDK log lines to a managed LogDelegate at an int log level, which ChangeLogLevel
 * can later change.
 */
using System;
using System.Runtime.InteropServices;

namespace Swim.Social.Internal
{
	internal class NativeLogFunctions
	{
		[DllImport ("SocialSDKWrapper")]
		public static extern void SetLogDelegate(int LogLevel, LogDelegate Delegate);

		[DllImport ("SocialSDKWrapper")]
		public static extern void ChangeLogLevel(int LogLevel);

		[DllImport ("SocialSDKWrapper")]
		public static extern void CheckLogs();

		public delegate void LogDelegate([MarshalAs(UnmanagedType.LPStr)]string Line);
	}
}
