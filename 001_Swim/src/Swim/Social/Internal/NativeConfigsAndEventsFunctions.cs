/*
 * P/Invoke entry points into the SocialSDKWrapper native library for fetching configs and events,
 * with results delivered through a callback. Each request takes an AskID and Label, and the
 * callback receives the same AskID and Label types, a native array pointer and a success flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Swim.Social.Internal
{
    internal class NativeConfigsAndEventsFunctions
	{
		[DllImport ("SocialSDKWrapper")]
		public static extern void GetConfigs(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, OnGetConfigsCompleteDelegate Delegate, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr)] string[] Names, int NamesCount);

		[DllImport("SocialSDKWrapper")]
		public static extern void GetEvents(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, long EndTime, OnGetEventsCompleteDelegate Delegate);

		public delegate void OnGetConfigsCompleteDelegate(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, System.IntPtr ConfigsArray, bool Succeded);
		public delegate void OnGetEventsCompleteDelegate(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, System.IntPtr ConfigsArray, bool Succeded);
	}
}
