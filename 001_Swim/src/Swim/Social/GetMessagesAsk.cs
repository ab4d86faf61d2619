using System;
using System.Runtime.InteropServices;
using AOT;
using Swim.Social.Internal;

namespace Swim.Social
{
	/// <summary>
	/// Fetches messages through the native layer.
	/// </summary>
	public class GetMessagesAsk : Ask
	{
		public string Label { get; set; } = null;
		public DataArray<SCMessage> Result_Messages { get; private set; }
		public bool Result_Succeded { get; private set; }

		/// <summary>
		/// Static reference keeps the delegate from being collected while native code may call it.
		/// </summary>
		private static NativeMessageFunctions.SCOnGetMessagesCompleteDelegate m_cachedCallback_OnGetMessagesComplete = Callback_OnGetMessagesComplete;

		protected override void OnExecutionStart()
		{
			NativeMessageFunctions.GetMessages(AskID, Utils.NotNullString(Label), m_cachedCallback_OnGetMessagesComplete);
		}

		/// <summary>
		/// Called by other Callback methods to get things set on the native side, and so the ask knows its done waiting.
		/// </summary>
		internal void OnGetMessagesComplete(string Label, DataArray<SCMessage> Messages, bool Succeded)
		{
			Result_Label = Label;
			Result_Succeded = Succeded;
			Result_Messages = Messages;
			MarkAsFinished();
		}

		/// <summary>
		/// This method is called by the native side when a "Get Messages" ask has completed.
		/// </summary>
		[MonoPInvokeCallback(typeof(NativeMessageFunctions.SCOnGetMessagesCompleteDelegate))]
		private static void Callback_OnGetMessagesComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, System.IntPtr MessagesArray, bool Succeded)
		{
			// Wrapped before lookup, so this runs even for an unknown ID.
			DataArray<SCMessage> Messages = new DataArray<SCMessage>(MessagesArray);
			// The ask is removed here, so each ID finishes once.
			GetMessagesAsk Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<GetMessagesAsk>(AskID);
			if (Ask == null)
			{
				UnityEngine.Debug.LogError("Callback_OnGetMessagesComplete: Ask not found with id: " + AskID);
			}
			else
			{
				Ask.OnGetMessagesComplete(Label, Messages, Succeded);
			}
		}
	}
}
