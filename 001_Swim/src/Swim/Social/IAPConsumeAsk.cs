using AOT;
using Swim.Social.Internal;

namespace Swim.Social
{
    /// <summary>
    /// Asks the native layer to consume a purchase given its store and transaction ID.
    /// </summary>
    public class IAPConsumeAsk : Ask
    {
		internal EAppStore AppStore { private get; set; }
		internal string TransactionId { private get; set; } = null;
		public bool Result_Succeded { get; private set; }

		private static NativeIAPVerificationFunctions.OnIAPConsumeComplete m_cachedCallback_OnIAPConsumeComplete = Callback_OnIAPConsumeComplete;

		protected override void OnExecutionStart()
		{
			// The store enum goes to native code as its int value, and TransactionId is passed
			// without a null substitute.
			NativeIAPVerificationFunctions.IAPConsume(AskID, m_cachedCallback_OnIAPConsumeComplete, (int) AppStore, TransactionId);
		}

        /// <summary>
        /// Called by other Callback methods to get things set on the native side, and so the ask knows its done waiting.
        /// </summary>
		internal void OnIAPConsumeComplete(bool Succeded)
        {
			Result_Succeded = Succeded;
            MarkAsFinished();
        }

        /// <summary>
        /// This method is called by the native side when an "IAP Consume" ask has completed.
        /// </summary>
		[MonoPInvokeCallback(typeof(NativeIAPVerificationFunctions.OnIAPConsumeComplete))]
		private static void Callback_OnIAPConsumeComplete(uint AskID, bool Succeded)
        {
            // Removal on lookup means a repeated callback for this ID only logs.
            IAPConsumeAsk Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<IAPConsumeAsk>(AskID);
            if (Ask == null)
            {
                UnityEngine.Debug.LogError("Callback_OnIAPConsumeComplete: Ask not found with id: " + AskID);
            }
            else
            {
				Ask.OnIAPConsumeComplete(Succeded);
            }
        }
    }
}
