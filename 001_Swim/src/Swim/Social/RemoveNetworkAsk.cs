using AOT;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Swim.Social
{
	public class RemoveNetworkAsk : Ask
	{
		#region Natives

		// -- VARIABLES TO SET BEFORE EXECUTION START
		public int NetworkType { get; set; }
		public string NetworkID { get; set; }

		protected override void OnExecutionStart()
		{
			// NetworkType goes out as an int here, while the other network calls in
			// NativeCheckInFunctions take a byte.
			Internal.NativeCheckInFunctions.RemoveNetwork(AskID, NetworkType, Internal.Utils.NotNullString(NetworkID), m_cachedCallback_OnRemoveNetworkComplete);
		}

		/// <summary> This method is called when OnRemoveNetwork callback from the SocialSDK to say it completed </summary>
		internal void OnRemoveNetworkComplete(string Label, bool Succeded)
		{
			Result_Label = Label;
			Result_Succeded = Succeded;
			MarkAsFinished();
		}

		/// <summary> Whether we succeded removing the specified network </summary>
		public bool Result_Succeded { get; private set; }

		/// <summary> The callback from SocialSDK, this will lookup the ask and then call OnRemoveNetworkComplete on it. </summary>
		private static readonly Internal.NativeCheckInFunctions.OnRemoveNetworkCompleteDelegate m_cachedCallback_OnRemoveNetworkComplete = Callback_OnRemoveNetworkComplete;

		[MonoPInvokeCallback(typeof(Internal.NativeCheckInFunctions.OnRemoveNetworkCompleteDelegate))]
		static void Callback_OnRemoveNetworkComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, bool Succeded)
		{
			RemoveNetworkAsk Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<RemoveNetworkAsk>(AskID);
			if (Ask == null)
			{
				Debug.LogError("Callback_OnRemoveNetworkComplete: Ask not found with id: " + AskID);
			}
			else
			{
				Ask.OnRemoveNetworkComplete(Label, Succeded);
			}
		}
		#endregion
	}
}
