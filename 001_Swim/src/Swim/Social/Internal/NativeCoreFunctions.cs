/*
 * Exposes the core of the SocialSDKWrapper native library as P/Invoke calls. Setup hands over
 * settings plus connection-state and social-event callbacks. Start, Stop and ManuallyReconnect
 * drive the connection, Tick passes a frame delta, and getters read connection state, identity,
 * timing and critical-error status. Application resume, backgrounding and connection loss are
 * forwarded as separate calls. Marshalling keeps a delegate argument alive only for the duration
 * of one call, so any delegate that native code keeps and calls later must stay referenced on the
 * managed side.
 */
using System;
using System.Runtime.InteropServices;

namespace Swim.Social.Internal
{
	internal class NativeCoreFunctions
	{
		/// <summary>
		/// Registers the settings and both callbacks in one call; ConnectionStateChangedDelegate
		/// receives a state int, a text line and a code, and SocialEventDelegate receives a single
		/// int.
		/// </summary>
		[DllImport ("SocialSDKWrapper")]
        public static extern void Setup(SDKSettingsData Handle, ConnectionStateChangedDelegate ConnectionStateChangedDelegate, SocialEventDelegate SocialEventDelegate);

		/// <summary>
		/// The bool result is marshalled as a four-byte Win32 BOOL by default, so the native return
		/// must be int-sized; the same applies to IsSDKSetup and GetHasCriticalError.
		/// </summary>
		[DllImport ("SocialSDKWrapper")]
		public static extern bool ChangeSDKSettings(SDKSettingsData Handle);
        
		/// <summary>
		/// Registers one handler for each critical error kind in a single call; each delegate must
		/// stay referenced for as long as native code may invoke it.
		/// </summary>
		[DllImport ("SocialSDKWrapper")]
		public static extern void SetCriticalErrorsDelegates(ErrorVersionTooOldDelegate OnVersionTooOldDelegate,
                                                            ErrorMaintenanceModeDelegate OnMaintananceModeDelegate,
                                                            ErrorCheckInFromAnotherDeviceDelegate OnCheckInFromAnotherDevice,
                                                            ErrorPlayerBanned OnPlayerBanned);
		
		[DllImport ("SocialSDKWrapper")]
		public static extern void Start(bool WithAutoCheckIn);

		[DllImport ("SocialSDKWrapper")]
		public static extern void Stop();

		[DllImport ("SocialSDKWrapper")]
		public static extern void ManuallyReconnect();
		
		[DllImport ("SocialSDKWrapper")]
		public static extern void OnApplicationResume();

		[DllImport ("SocialSDKWrapper")]
		public static extern void OnApplicationWillEnterBackground();

		[DllImport ("SocialSDKWrapper")]
		public static extern void OnInternetConnectionLost();

		[DllImport ("SocialSDKWrapper")]
		public static extern void Tick(float DeltaTime);
		
		[DllImport ("SocialSDKWrapper")]
		public static extern void CleanUp();
		
		/// <summary>
		/// Returns the state as a plain int, with no enum type at this boundary.
		/// </summary>
		[DllImport ("SocialSDKWrapper")]
		public static extern int GetCurrentConnectionState();

		[DllImport ("SocialSDKWrapper")]
		public static extern bool IsSDKSetup();

		[DllImport ("SocialSDKWrapper")]
		public static extern void ClearPendingAsks();

		[DllImport ("SocialSDKWrapper")]
		public static extern void ClearListeners();

		[DllImport ("SocialSDKWrapper")]
		public static extern int GetDeviceId();
		
		[DllImport ("SocialSDKWrapper")]
		public static extern int GetAccountId();

		/// <summary>
		/// Returns a raw pointer to a native string rather than a managed string, so the caller
		/// converts it, for example with Marshal.PtrToStringAnsi; GetCountryCode, GetLanguageCode
		/// and GetSDKVersion work the same way.
		/// </summary>
		[DllImport ("SocialSDKWrapper")]
		public static extern System.IntPtr GetUserName();

		[DllImport ("SocialSDKWrapper")]
		public static extern System.IntPtr GetCountryCode();

		[DllImport ("SocialSDKWrapper")]
		public static extern System.IntPtr GetLanguageCode();

		[DllImport ("SocialSDKWrapper")]
		public static extern void ResetCriticalErrorState();

		[DllImport ("SocialSDKWrapper")]
		public static extern float GetTimeToNextReconnect();
		
		[DllImport ("SocialSDKWrapper")]
		public static extern float GetCurrentConnectingTime();
		
		[DllImport ("SocialSDKWrapper")]
		public static extern float GetGlobalTimeLockLeft();
		
		[DllImport ("SocialSDKWrapper")]
		public static extern int GetQuickReconnectionsLeft();
		
		[DllImport ("SocialSDKWrapper")]
		public static extern bool GetHasCriticalError();
		
		[DllImport ("SocialSDKWrapper")]
		public static extern int GetCurrentCriticalError();

		[DllImport ("SocialSDKWrapper")]
		public static extern System.IntPtr GetSDKVersion();


		[DllImport ("SocialSDKWrapper")]
		public static extern void SetJavaActivity(System.IntPtr JavaObjectPtr);

		[DllImport ("SocialSDKWrapper")]
		public static extern void SetCacheRootDir([MarshalAs(UnmanagedType.LPStr)] string RootDir);

		/// <summary>
		/// Echo and ProfanityCheck follow the AskID and Label request pattern; their callbacks
		/// receive both again, along with the result and a Status flag.
		/// </summary>
		[DllImport ("SocialSDKWrapper")]
		public static extern void Echo(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, EchoDelegate Delegate, [MarshalAs(UnmanagedType.LPStr)] string Message);
		
		[DllImport ("SocialSDKWrapper")]
		public static extern void ProfanityCheck(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, ProfanityCheckDelegate Delegate, [MarshalAs(UnmanagedType.LPStr)] string StringToCheck, [MarshalAs(UnmanagedType.LPStr)] string LanguageCode);

        public delegate void ConnectionStateChangedDelegate(int ConnectionState, [MarshalAs(UnmanagedType.LPStr)]string Line, int Code);

		public delegate void ErrorVersionTooOldDelegate([MarshalAs(UnmanagedType.LPStr)]string RequiredVersion);

		public delegate void ErrorMaintenanceModeDelegate([MarshalAs(UnmanagedType.LPStr)]string Value, long EndTime, long ActualTime);

        public delegate void ErrorCheckInFromAnotherDeviceDelegate(int DeviceID);

        public delegate void ErrorPlayerBanned([MarshalAs(UnmanagedType.LPStr)]string ReasonName,
                                                [MarshalAs(UnmanagedType.LPStr)]string ReasonText,
                                                [MarshalAs(UnmanagedType.LPStr)]string ReasonOther,
                                                int AccountId);

		public delegate void EchoDelegate(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, [MarshalAs(UnmanagedType.LPStr)] string Message, bool Status);
		
		public delegate void ProfanityCheckDelegate(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, int ProfanityCheckResult, [MarshalAs(UnmanagedType.LPStr)] string CensoredString, bool Status);

		public delegate void SocialEventDelegate(int SocialEvent);
	}
}
