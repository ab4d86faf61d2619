using System;
using System.Runtime.InteropServices;
using AOT;
using Swim.Social.Internal;
using System.Collections.Generic;

namespace Swim.Social
{
    /// <summary>
    /// Requests the config entries listed in Names; fill Names before StartExecution.
    /// </summary>
    public class GetConfigsAsk : Ask
    {
		public string Label { get; set; } = null;
		public List<String> Names { get; private set; }
		public DataArray<SCConfigsTypeMap> Result_Configs { get; private set; }
		public bool Result_Succeded { get; private set; }

		public GetConfigsAsk()
		{
			Names = new List<string>();
		}

		private static NativeConfigsAndEventsFunctions.OnGetConfigsCompleteDelegate m_cachedCallback_OnGetConfigsComplete = Callback_OnGetConfigsComplete;

		protected override void OnExecutionStart()
		{
			// The array and its length are passed separately because native code gets no managed
			// length; an empty list sends a count of 0.
			String[] namesArray = Names.ToArray();
			NativeConfigsAndEventsFunctions.GetConfigs(AskID, Utils.NotNullString(Label), m_cachedCallback_OnGetConfigsComplete, namesArray, namesArray.Length);
		}

        /// <summary>
        /// Called by other Callback methods to get things set on the native side, and so the ask knows its done waiting.
        /// </summary>
        internal void OnGetConfigsComplete(string Label, DataArray<SCConfigsTypeMap> ConfigArray, bool Succeded)
        {
            Result_Label = Label;
            Result_Succeded = Succeded;
			Result_Configs = ConfigArray;
            MarkAsFinished();
        }

        /// <summary>
        /// This method is called by the native side when a "Get Configs" ask has completed.
        /// </summary>
		[MonoPInvokeCallback(typeof(NativeConfigsAndEventsFunctions.OnGetConfigsCompleteDelegate))]
		private static void Callback_OnGetConfigsComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, System.IntPtr ConfigsArrayPtr, bool Succeded)
		{
			// The pointer is wrapped before the ask is looked up, so it is wrapped even when no
			// matching ask exists.
			DataArray<SCConfigsTypeMap> ConfigsArray = new DataArray<SCConfigsTypeMap>(ConfigsArrayPtr);
            // Lookup removes the ask, so a repeated callback for this ID is only logged.
            GetConfigsAsk Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<GetConfigsAsk>(AskID);
            if (Ask == null)
            {
                UnityEngine.Debug.LogError("Callback_OnGetConfigsComplete: Ask not found with id: " + AskID);
            }
            else
            {
                Ask.OnGetConfigsComplete(Label, ConfigsArray, Succeded);
            }
        }
    }
}
