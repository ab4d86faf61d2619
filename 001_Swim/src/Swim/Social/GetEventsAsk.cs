using System;
using System.Runtime.InteropServices;
using AOT;
using Swim.Social.Internal;

namespace Swim.Social
{
	/// <summary>
	/// Fetches events, passing EndTime to the native call.
	/// </summary>
	public class GetEventsAsk : Ask
	{
		public string Label { get; set; } = null;
		public DataArray<SCEventData> Result_Events { get; private set; }
		public bool Result_Succeded { get; private set; }
		public long EndTime { get; set; }

		private static NativeConfigsAndEventsFunctions.OnGetEventsCompleteDelegate m_cachedCallback_OnGetEventsComplete = Callback_OnGetEventsComplete;

		protected override void OnExecutionStart()
		{
			// EndTime defaults to 0 if never set.
			NativeConfigsAndEventsFunctions.GetEvents(AskID, Utils.NotNullString(Label), EndTime, m_cachedCallback_OnGetEventsComplete);
		}

		/// <summary>
		/// Called by other Callback methods to get things set on the native side, and so the ask knows its done waiting.
		/// </summary>
		internal void OnGetEventsComplete(string Label, DataArray<SCEventData> EventsArray, bool Succeded)
		{
			Result_Label = Label;
			Result_Succeded = Succeded;
			Result_Events = EventsArray;
			MarkAsFinished();
		}

		/// <summary>
		/// This method is called by the native side when a "Get Events" ask has completed.
		/// </summary>
		[MonoPInvokeCallback(typeof(NativeConfigsAndEventsFunctions.OnGetConfigsCompleteDelegate))]
		private static void Callback_OnGetEventsComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, System.IntPtr EventArrayPtr, bool Succeded)
		{
			// Wrapped before lookup, so the wrapper is built even for an unknown ID.
			DataArray<SCEventData> EventsArray = new DataArray<SCEventData>(EventArrayPtr);
			// Removal on lookup means each ID completes once at most.
			GetEventsAsk Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<GetEventsAsk>(AskID);
			if (Ask == null)
			{
				UnityEngine.Debug.LogError("Callback_OnGetEventsComplete: Ask not found with id: " + AskID);
			}
			else
			{
				Ask.OnGetEventsComplete(Label, EventsArray, Succeded);
			}
		}
	}
}
