/*
 * Sends the queued messages to the accounts in AccountIDs and finishes through the base class's
 * shared callback.
 */
using System;
using UnityEngine;

using MqttMessage = System.Collections.Generic.KeyValuePair<string, string>;


namespace Swim.Social
{
	public class SendMessagesToMany : SendMessagesBaseAsk
	{
		#region Interop
		public System.Collections.Generic.List<int> AccountIDs { get; private set; }

		public SendMessagesToMany()
		{
			AccountIDs = new System.Collections.Generic.List<int>();
		}

		protected override void OnExecutionStart()
		{
			// The list is copied at start, so changes made afterwards are not sent. Its count is
			// passed beside the array.
			int[] AccountIDsArray = AccountIDs.ToArray();
			Internal.NativeMessageFunctions.SendMessages(AskID, AccountIDsArray, AccountIDs.Count,
				Internal.Utils.NotNullString(Label), m_cachedCallback_OnSendMessageComplete, Messages);
		}
		#endregion
	}
}
