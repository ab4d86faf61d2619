using AOT;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Swim.Social
{
	public class SetNameAsk : Ask
	{
		#region NativeCall

		public string NewName { get; set; }

		protected override void OnExecutionStart()
		{
			// No label is sent, so Result_Label is whatever the native reply carries.
			Internal.NativePlayerProfileFunctions.SetUserName(AskID, Internal.Utils.NotNullString(NewName), m_cachedCallback_OnSetNameComplete);
		}

		/// <summary> This method is called when OnSetNameComplete callback from the SocialSDK to say it completed </summary>
		internal void OnSetNameComplete(string Label, bool Succeded)
		{
			Result_Label = Label;
			Result_Succeded = Succeded;
			MarkAsFinished();
		}

		/// <summary> Whether we succeded setting the name </summary>
		public bool Result_Succeded { get; private set; }

		/// <summary> The callback from SocialSDK, this will lookup the ask and then call OnSetNameComplete on it. </summary>
		private static readonly Internal.NativePlayerProfileFunctions.OnSetNameCompleteDelegate m_cachedCallback_OnSetNameComplete = Callback_OnSetNameComplete;

		[MonoPInvokeCallback(typeof(Internal.NativePlayerProfileFunctions.OnSetNameCompleteDelegate))]
		static void Callback_OnSetNameComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, bool Succeded)
		{
			SetNameAsk Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<SetNameAsk>(AskID);
			if (Ask == null)
			{
				Debug.LogError("Callback_OnSetNameComplete: Ask not found with id: " + AskID);
			}
			else
			{
				Ask.OnSetNameComplete(Label, Succeded);
			}
		}
		#endregion
	}
}
