using System.Runtime.InteropServices;
using AOT;
using Swim.Social.Internal;

namespace Swim.Social
{
    /// <summary>
    /// Sends a message to the native echo call and keeps what comes back.
    /// </summary>
    public class EchoAsk : Ask
    {
        public string Label { get; set; } = null;
        public string Message { get; set; } = null;
        public bool Result_Status { get; private set; }
        public string Result_Message { get; private set; }

        /// <summary>
        /// Static reference keeps the delegate from being collected while native code holds it.
        /// </summary>
        private static NativeCoreFunctions.EchoDelegate m_cachedCallback_OnEchoComplete = Callback_OnEchoComplete;

        protected override void OnExecutionStart()
        {
            // Both strings go through NotNullString so the native side is never handed null.
            NativeCoreFunctions.Echo(AskID, Utils.NotNullString(Label), m_cachedCallback_OnEchoComplete, Utils.NotNullString(Message));
        }

        /// <summary>
        /// Called by other Callback methods to get things set on the native side, and so the ask knows its done waiting.
        /// </summary>
        internal void OnEchoComplete(string Label, string Message, bool Succeded)
        {
            Result_Label = Label;
            Result_Message = Message;
            Result_Status = Succeded;
            MarkAsFinished();
        }

        /// <summary>
        /// This method is called by the native side when an "Echo" ask has completed.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativeCoreFunctions.EchoDelegate))]
        private static void Callback_OnEchoComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, [MarshalAs(UnmanagedType.LPStr)] string Message, bool Status)
        {
            // Lookup also removes the ask, so each ID completes at most once.
            EchoAsk Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<EchoAsk>(AskID);
            if (Ask == null)
            {
                UnityEngine.Debug.LogError("Callback_OnEchoComplete: Ask not found with id: " + AskID);
            }
            else
			{
				Ask.OnEchoComplete(Label, Message, Status);
			}
        }
    }
}
