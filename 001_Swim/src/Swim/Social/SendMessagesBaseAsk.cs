using AOT;
using System.Runtime.InteropServices;
using UnityEngine;

using MqttMessage = System.Collections.Generic.KeyValuePair<string, string>;


namespace Swim.Social
{
	public abstract class SendMessagesBaseAsk : Ask
	{
		/// <summary> The label identifies this particular batch of messages </summary>
		public string Label { get; set; }
		/// <summary> The messages that are about to be sent, use AddMesage to append a message </summary>
		public DataArray<SCMessage> Messages { get; private set; }

		/// <summary>
		/// Adds a message to the list of messages to send
		/// </summary>
		/// 
		/// <param name="Topic"> The topic to which the message will be send (Separate topics with '/') </param>
		/// <param name="Body"> The body of the message </param>
		/// <param name="IsDurable"> 
		/// If true, messages will be queued up in the server when the recepient is not authenticated,
		/// therefore ensuring that the messages will be delivered once connection with the recepients is established.
		/// </param>
		public void AddMesage(string Topic, string Body, bool IsDurable)
		{
			// Messages are appended to the native-backed array in place, so their order is the
			// order of the AddMesage calls.
			SCMessage.AddMessageToArray(Messages, Topic, Body, IsDurable);
		}

		public SendMessagesBaseAsk()
		{
			// The array is created in the constructor, so Messages is never null and AddMesage
			// works before execution.
			Messages = SCMessage.ConstructArray();
		}

		internal void OnSendMessagesComplete(string Label, bool Succeded)
		{
			Result_Label = Label;
			Result_Succeded = Succeded;
			MarkAsFinished();
		}

		/// <summary> Whether we succeded sending the messages </summary>
		public bool Result_Succeded { get; protected set; }

		#region Callbacks
		private protected static readonly Internal.NativeMessageFunctions.SCOnSendMessagesCompleteDelegate m_cachedCallback_OnSendMessageComplete = Callback_OnSendMessageComplete;

		[MonoPInvokeCallback(typeof(Internal.NativeMessageFunctions.SCOnSendMessagesCompleteDelegate))]
		protected static void Callback_OnSendMessageComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, bool Succeded)
		{
			// The lookup is done through the base type, so both the many-recipient and the friends
			// subclasses share this one callback.
			SendMessagesBaseAsk Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<SendMessagesBaseAsk>(AskID);
			if (Ask == null)
			{
				Debug.LogError("Callback_OnSendMessageComplete: Ask not found with id: " + AskID);
			}
			else
			{
				Ask.OnSendMessagesComplete(Label, Succeded);
			}
		}
		#endregion
	}
}
