/*
 * Binds player profile calls of the SocialSDKWrapper native library: setting the user name and
 * custom data, reading custom data, fetching player data for a list of accounts, and sending and
 * fetching packages. Requests take an AskID, and callbacks receive that AskID with a success flag;
 * fetches also receive a raw pointer to a native array. GetCustomData alone returns its result
 * directly, as a native string pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Swim.Social.Internal
{
	internal class NativePlayerProfileFunctions
	{		
		[DllImport ("SocialSDKWrapper")]
		public static extern void SetUserName(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string NewName, OnSetNameCompleteDelegate Delegate);

		[DllImport ("SocialSDKWrapper")]
		public static extern void SetCustomData(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string CustomData, OnSetNameCompleteDelegate Delegate);
		
		[DllImport ("SocialSDKWrapper")]
		public static extern System.IntPtr GetCustomData();

		/// <summary>
		/// AccountIDsCount must equal AccountIDs.Length because LPArray passes only the element
		/// pointer; NetworkDataArray is passed alongside as a BaseDataArray.
		/// </summary>
		[DllImport ("SocialSDKWrapper")]
		public static extern void GetPlayerData(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, OnGetPlayerDataCompleteDelegate Delegate, [MarshalAs(UnmanagedType.LPArray)] int[] AccountIDs, int AccountIDsCount, BaseDataArray NetworkDataArray);

		[DllImport ("SocialSDKWrapper")]
		public static extern void SendPackage(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, OnSendPackageCompleteDelegate Delegate, [MarshalAs(UnmanagedType.LPStr)]string PackageContent);

		/// <summary>
		/// GetPackages and GetPackage report through the same OnGetPackagesCompleteDelegate, so one
		/// handler can serve both the multi-account and the single-account form.
		/// </summary>
		[DllImport ("SocialSDKWrapper")]
		public static extern void GetPackages(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, OnGetPackagesCompleteDelegate Delegate, [MarshalAs(UnmanagedType.LPArray)] int[] AccountIDs, int AccountIDsCount);

		[DllImport ("SocialSDKWrapper")]
		public static extern void GetPackage(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, OnGetPackagesCompleteDelegate Delegate, int AccountID);
		
		public delegate void OnSetNameCompleteDelegate(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, bool Succeded);
		public delegate void OnSetCustomDataCompleteDelegate(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, bool Succeded);
		public delegate void OnGetPlayerDataCompleteDelegate(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, System.IntPtr PlayerDataArrayPtr, bool Succeded);
		public delegate void OnSendPackageCompleteDelegate(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, bool Succeded);
		public delegate void OnGetPackagesCompleteDelegate(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, System.IntPtr PackageArrayDataPtr, bool Succeded);
	}
}
