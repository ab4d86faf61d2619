/*
 * Sends a string and a language code for a native profanity check, then stores the verdict and the
 * censored text once the callback reports back. OnExecutionStart starts the call. The static
 * callback finds and removes the ask by AskID. OnProfanityCheckComplete fills the results and then
 * marks the ask finished.
 */
using AOT;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Swim.Social
{
	public class ProfanityCheckAsk : Ask
	{
		#region Native
		public string Label { get; set; }
		public string StringToCheck { get; set; }
		public string LanguageCode { get; set; }

		protected override void OnExecutionStart()
		{
			// Label and StringToCheck become empty strings when null; LanguageCode is passed as
			// given.
			Internal.NativeCoreFunctions.ProfanityCheck(AskID, Internal.Utils.NotNullString(Label),
				m_cachedCallback_OnProfanityCheckComplete, Internal.Utils.NotNullString(StringToCheck),LanguageCode);
		}

		internal void OnProfanityCheckComplete(string Label, int ProfanityCheckResult, string CensoredString, bool Succeded)
		{
			Result_Label = Label;
			// The native int is cast straight to the enum with no range check, so an unknown code
			// gives an undefined enum value.
			Result_ProfanityCheckResult = (EProfanityCheckResult)ProfanityCheckResult;
			Result_CensoredString = CensoredString;
			Result_Succeded = Succeded;
			// All results are set before MarkAsFinished, so anything that reacts to the finish
			// sees them filled.
			MarkAsFinished();
		}

		/// <summary> The result of the profanity check </summary>
		public EProfanityCheckResult Result_ProfanityCheckResult { get; private set; }
		/// <summary> If contained profanities, then the censored string. </summary>
		public string Result_CensoredString { get; private set; }
		/// <summary> Whether the operation succeded or not </summary>
		public bool Result_Succeded { get; private set; }

		#endregion

		#region Callbacks
		private static readonly Internal.NativeCoreFunctions.ProfanityCheckDelegate m_cachedCallback_OnProfanityCheckComplete = Callback_OnProfanityCheckComplete;

		[MonoPInvokeCallback(typeof(Internal.NativeCoreFunctions.ProfanityCheckDelegate))]
		static void Callback_OnProfanityCheckComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label,
			int ProfanityCheckResult,  [MarshalAs(UnmanagedType.LPStr)] string CensoredString, bool Status)
		{
			ProfanityCheckAsk Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<ProfanityCheckAsk>(AskID);
			if (Ask == null)
			{
				Debug.LogError("Callback_OnProfanityCheckComplete: Ask not found with id: " + AskID);
			}
			else
			{
				Ask.OnProfanityCheckComplete(Label, ProfanityCheckResult, CensoredString, Status);
			}
		}

		#endregion
	}
}
