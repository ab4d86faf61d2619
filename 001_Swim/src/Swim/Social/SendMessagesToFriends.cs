/*
 * Sends the queued messages to friends through native code and finishes through the base class's
 * shared callback.
 */
using UnityEngine;


namespace Swim.Social
{
	public class SendMessagesToFriends : SendMessagesBaseAsk
	{
		#region Interop
		protected override void OnExecutionStart()
		{
			Internal.NativeMessageFunctions.SendMessagesToFriends(
				AskID, Internal.Utils.NotNullString(Label), m_cachedCallback_OnSendMessageComplete, Messages);
		}

		#endregion
	}
}
