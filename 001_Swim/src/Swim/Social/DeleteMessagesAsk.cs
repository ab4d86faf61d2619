using System.Runtime.InteropServices;
using AOT;
using Swim.Social.Internal;

namespace Swim.Social
{
	/// <summary>
	/// Asks the native layer to delete messages and records whether it succeeded.
	/// </summary>
	public class DeleteMessagesAsk : Ask
	{
		public string Label { get; set; } = null;
		public bool Result_Succeded { get; private set; }

		/// <summary>
		/// Static reference keeps the delegate alive for native calls; unused fields like this
		/// still matter for lifetime.
		/// </summary>
		private static NativeMessageFunctions.SCOnDeleteMessagesCompleteDelegate m_cachedCallback_OnDeleteMessagesComplete = Callback_OnDeleteMessagesComplete;

		protected override void OnExecutionStart()
		{
			// A null Label is replaced by NotNullString before crossing into native code.
			NativeMessageFunctions.DeleteMessages(AskID, Utils.NotNullString(Label), m_cachedCallback_OnDeleteMessagesComplete);
		}
			
		/// <summary>
		/// Called by other Callback methods to get things set on the native side, and so the ask knows its done waiting.
		/// </summary>
		internal void OnDeleteMessagesComplete(string Label, bool Succeded)
		{
			Result_Label = Label;
			Result_Succeded = Succeded;
			MarkAsFinished();
		}

		/// <summary>
		/// This method is called by the native side when a "Delete Messages" ask has completed.
		/// </summary>
		[MonoPInvokeCallback(typeof(NativeMessageFunctions.SCOnDeleteMessagesCompleteDelegate))]
		private static void Callback_OnDeleteMessagesComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, bool Succeded)
		{
			// The ask is removed from the registry on lookup, so a second callback with the same
			// ID finds nothing and only logs.
			DeleteMessagesAsk Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<DeleteMessagesAsk>(AskID);
			if (Ask == null)
			{
				UnityEngine.Debug.LogError("Callback_OnDeleteMessagesComplete: Ask not found with id: " + AskID);
			}
			else
			{
				Ask.OnDeleteMessagesComplete(Label, Succeded);
			}
		}
	}
}
