/*
 * Fetches package data for the listed account IDs from the native side and stores the result when
 * the native callback fires. An empty list finishes at once with failure. One ID goes to the
 * single-package call and several go to the array call, and both use a delegate to the same static
 * callback. That callback wraps the pointer, looks up the pending ask by ID and passes the data to
 * OnGetPackagesComplete.
 */
using System;
using System.Runtime.InteropServices;
using AOT;
using Swim.Social.Internal;
using System.Collections.Generic;

namespace Swim.Social
{
	public class GetPackagesAsk : Ask
	{
		public string Label { get; set; } = null;
		public List<int> AccountIDs { get; private set; } = null;
		public bool Result_Succeded { get; private set; }
		public Swim.Social.DataArray<Swim.Social.SCPackageData> Result_Packages { get; private set; }

		/// <summary>
		/// Static fields keep the delegate objects referenced for as long as the class is loaded.
		/// </summary>
		private static NativePlayerProfileFunctions.OnGetPackagesCompleteDelegate m_cachedCallback_OnGetPackagesComplete = Callback_OnGetPackagesComplete;
		private static NativePlayerProfileFunctions.OnGetPackagesCompleteDelegate m_cachedPackageCallback_OnGetPackagesComplete = Callback_OnGetPackagesComplete;

		public GetPackagesAsk()
		{
			AccountIDs = new List<int>();
		}

		protected override void OnExecutionStart()
		{
			// With zero IDs no native call is made. OnGetPackagesComplete runs inside
			// StartExecution with a null array and false, and it uses Label as given rather than
			// through NotNullString.
			if (AccountIDs.Count <= 0)
			{
				OnGetPackagesComplete(Label, null, false);
			}
			else if (AccountIDs.Count == 1)
			{
				// A list holding exactly one ID, such as [42], is sent as a single int.
				NativePlayerProfileFunctions.GetPackage(AskID, Utils.NotNullString(Label), m_cachedPackageCallback_OnGetPackagesComplete, AccountIDs[0]);
			}
			else
			{
				int[] AccountIDArray = AccountIDs.ToArray();
				// The count is passed with the array, so [3, 7, 9] sends a length of 3.
				NativePlayerProfileFunctions.GetPackages(AskID, Utils.NotNullString(Label), m_cachedCallback_OnGetPackagesComplete, AccountIDArray, AccountIDArray.Length);
			}
		}

		/// <summary>
		/// Called by other Callback methods to get things set on the native side, and so the ask knows its done waiting.
		/// </summary>
		internal void OnGetPackagesComplete(string Label, DataArray<SCPackageData> Packages, bool Succeded)
		{
			Result_Label = Label;
			Result_Succeded = Succeded;
			Result_Packages = Packages;
			MarkAsFinished();
		}

		/// <summary>
		/// This method is called by the native side when a "Get Packages" ask has completed.
		/// </summary>
		[MonoPInvokeCallback(typeof(NativePlayerProfileFunctions.OnGetPackagesCompleteDelegate))]
		private static void Callback_OnGetPackagesComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, System.IntPtr PackageDataArrayPtr, bool Succeded)
		{
			// The wrapper is built before the lookup, even when no ask matches.
			DataArray<SCPackageData> PackageDataArray = new DataArray<SCPackageData>(PackageDataArrayPtr);
			GetPackagesAsk Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<GetPackagesAsk>(AskID);
			if (Ask == null)
			{
				UnityEngine.Debug.LogError("Callback_OnGetPackagesComplete: Ask not found with id: " + AskID);
			}
			else
			{
				Ask.OnGetPackagesComplete(Label, PackageDataArray, Succeded);
			}
		}
	}
}
