using System;
using System.Runtime.InteropServices;
using AOT;
using Swim.Social.Internal;
using System.Collections.Generic;

namespace Swim.Social
{
	/// <summary>
	/// Fetches player data for the IDs in AccountIDs, optionally scoped by Networks.
	/// </summary>
	public class GetPlayerDataAsk : Ask
	{
		public string Label { get; set; } = null;
		public List<int> AccountIDs { get; private set; } = null;
		public DataArray<SCPlayerData> Result_Players { get; private set; }
		public bool Result_Succeded { get; private set; }
		public DataArray<SCNetworkData> Networks { get; set; } = null;

		private static NativePlayerProfileFunctions.OnGetPlayerDataCompleteDelegate m_cachedCallback_OnGetPlayerDataComplete = Callback_OnGetPlayerDataComplete;

		public GetPlayerDataAsk()
		{
			AccountIDs = new List<int>();
		}

		protected override void OnExecutionStart()
		{
			// An empty list still goes to native code, with a count of 0.
			int[] AccountIDArray = AccountIDs.ToArray();

			// When no networks are given, a wrapper over a zero pointer is passed instead of null;
			// this also replaces the public Networks value.
			if (Networks == null)
			{
				Networks = new DataArray<SCNetworkData>(IntPtr.Zero);
			}

			NativePlayerProfileFunctions.GetPlayerData(AskID, Utils.NotNullString(Label), m_cachedCallback_OnGetPlayerDataComplete, AccountIDArray, AccountIDs.Count, Networks);
		}

		/// <summary>
		/// Called by other Callback methods to get things set on the native side, and so the ask knows its done waiting.
		/// </summary>
		internal void OnGetPlayerDataComplete(string Label, DataArray<SCPlayerData> PlayerDataArray, bool Succeded)
		{
			Result_Label = Label;
			Result_Succeded = Succeded;
			Result_Players = PlayerDataArray;
			MarkAsFinished();
		}

		/// <summary>
		/// This method is called by the native side when a "Get Player Data" ask has completed.
		/// </summary>
		[MonoPInvokeCallback(typeof(NativePlayerProfileFunctions.OnGetPlayerDataCompleteDelegate))]
		private static void Callback_OnGetPlayerDataComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, System.IntPtr PlayerDataArrayPtr, bool Succeded)
		{
			// Wrapped before lookup, even for an unknown ID.
			DataArray<SCPlayerData> PlayerDataArray = new DataArray<SCPlayerData>(PlayerDataArrayPtr);
			// Lookup removes the ask, so each ID completes once.
			GetPlayerDataAsk Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<GetPlayerDataAsk>(AskID);
			if (Ask == null)
			{
				UnityEngine.Debug.LogError("Callback_OnGetPlayerDataComplete: Ask not found with id: " + AskID);
			}
			else
			{
				Ask.OnGetPlayerDataComplete(Label, PlayerDataArray, Succeded);
			}
		}
	}
}
