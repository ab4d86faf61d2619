using AOT;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Swim.Social
{
	public abstract class SetCustomDataBaseAsk : Ask
	{
		#region NativeCall

		protected string SerializedData = string.Empty;

		protected override void OnExecutionStart()
		{
			// No label is sent for this call, and the argument order here differs from
			// SendPackage: the data comes before the callback.
			Internal.NativePlayerProfileFunctions.SetCustomData(AskID, Internal.Utils.NotNullString(SerializedData), m_cachedCallback_OnSetCustomDataComplete);
		}

		/// <summary> This method is called when OnSetCustomDataComplete callback from the SocialSDK to say it completed </summary>
		internal void OnSetCustomDataCompleteComplete(string Label, bool Succeded)
		{
			Result_Label = Label;
			Result_Succeded = Succeded;
			MarkAsFinished();
		}

		/// <summary> Whether we succeded setting the custom data </summary>
		public bool Result_Succeded { get; private set; }


		/// <summary> The callback from SocialSDK, this will lookup the ask and then call OnSetCustomDataCompleteComplete on it. </summary>
		private static readonly Internal.NativePlayerProfileFunctions.OnSetNameCompleteDelegate m_cachedCallback_OnSetCustomDataComplete = Callback_OnSetCustomDataComplete;

		[MonoPInvokeCallback(typeof(Internal.NativePlayerProfileFunctions.OnSetCustomDataCompleteDelegate))]
		static void Callback_OnSetCustomDataComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, bool Status)
		{
			SetCustomDataBaseAsk Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<SetCustomDataBaseAsk>(AskID);
			if (Ask == null)
			{
				Debug.LogError("Callback_OnSetCustomDataComplete: Ask not found with id: " + AskID);
			}
			else
			{
				Ask.OnSetCustomDataCompleteComplete(Label, Status);
			}
		}
		#endregion
	}

	public class SetCustomDataAsk<T> : SetCustomDataBaseAsk where T : class
	{
		T CachedData;
		
		public T CustomData
		{
			get
			{
				return CachedData;
			}
			set
			{
				CachedData = value;
				// The data is serialized at assignment time, so later changes to the object are
				// not sent unless it is assigned again.
				SerializedData = Internal.Utils.SerializeData<T>(value);
			}
		}
	}

	public class SetCustomDataAsStringAsk : SetCustomDataBaseAsk
	{
		public string CustomData
		{
			get
			{
				return SerializedData;
			}
			set
			{
				SerializedData = value;
			}
		}
	}
}
