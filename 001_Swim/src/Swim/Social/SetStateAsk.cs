using AOT;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Swim.Social
{
	public class SetStateAsk : Ask
	{
		#region NativeCall

		public SetStateAsk()
		{
			// Both default to empty so that a SetStateAsk that is never configured still sends
			// strings and not nulls.
			Label = string.Empty;
			NewState = string.Empty;
		}

		public string Label { get; set; }

		public string NewState { get; set; }

		protected override void OnExecutionStart()
		{
			// NewState is passed without NotNullString, so setting it to null after construction
			// sends a null.
			Internal.NativeCheckInFunctions.SetState(AskID, Internal.Utils.NotNullString(Label), m_cachedCallback_OnSetStateComplete, NewState);
		}

		/// <summary> This method is called when OnSetState callback from the SocialSDK to say it completed </summary>
		internal void OnSetStateComplete(string Label, bool Succeded)
		{
			Result_Label = Label;
			Result_Succeded = Succeded;
			MarkAsFinished();
		}

		/// <summary> Whether we succeded setting the state </summary>
		public bool Result_Succeded { get; private set; }


		/// <summary> The callback from SocialSDK, this will lookup the ask and then call OnSetStateComplete on it. </summary>
		private static readonly Internal.NativeCheckInFunctions.OnSetStateCompleteDelegate m_cachedCallback_OnSetStateComplete = Callback_OnSetStateComplete;

		[MonoPInvokeCallback(typeof(Internal.NativeCheckInFunctions.OnSetStateCompleteDelegate))]
		static void Callback_OnSetStateComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, bool Succeded)
		{
			SetStateAsk Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<SetStateAsk>(AskID);
			if (Ask == null)
			{
				Debug.LogError("Callback_OnSetStateComplete: Ask not found with id: " + AskID);
			}
			else
			{
				Ask.OnSetStateComplete(Label, Succeded);
			}
		}
		#endregion
	}
}
