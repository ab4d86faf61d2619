using AOT;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Swim.Social
{
	public abstract class SendPackageBaseAsk : Ask
	{
		#region NativeCalls
		/// <summary> 
		/// A label is always returned with the result,
		/// this can be used to indentify the call if you have different types 
		/// of the same call, with different behaviors and such
		/// </summary>
		public string Label { get; set; }


		/// <summary>
		/// This starts empty, and NotNullString also covers a subclass that sets it to null.
		/// </summary>
		protected string SerializedData = string.Empty;

		protected override void OnExecutionStart()
		{
			Internal.NativePlayerProfileFunctions.SendPackage(AskID, Internal.Utils.NotNullString(Label), 
				m_cachedCallback_OnSendPackageComplete, Internal.Utils.NotNullString(SerializedData));
		}

		/// <summary> This method is called when OnSendPackageComplete callback from the SocialSDK to say it completed </summary>
		internal void OnSendPackageCompleteComplete(string Label, bool Succeded)
		{
			Result_Label = Label;
			Result_Succeded = Succeded;
			MarkAsFinished();
		}

		/// <summary> Whether we succeded sending the package </summary>
		public bool Result_Succeded { get; private set; }


		/// <summary> The callback from SocialSDK, this will lookup the ask and then call OnSendPackageComplete on it. </summary>
		private static readonly Internal.NativePlayerProfileFunctions.OnSendPackageCompleteDelegate m_cachedCallback_OnSendPackageComplete = Callback_OnSendPackageComplete;

		[MonoPInvokeCallback(typeof(Internal.NativePlayerProfileFunctions.OnSendPackageCompleteDelegate))]
		static void Callback_OnSendPackageComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, bool Status)
		{
			SendPackageBaseAsk Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<SendPackageBaseAsk>(AskID);
			if (Ask == null)
			{
				Debug.LogError("Callback_OnSendPackageComplete: Ask not found with id: " + AskID);
			}
			else
			{
				Ask.OnSendPackageCompleteComplete(Label, Status);
			}
		}
		#endregion
	}

	public class SendPackageDataAsk<T> : SendPackageBaseAsk where T : class
	{
		T CachedData;

		public T PackageContents
		{
			get
			{
				return CachedData;
			}
			set
			{
				CachedData = value;
				// The data is serialized when it is assigned, so changing fields on the cached
				// object later does not change SerializedData until the property is set again.
				SerializedData = Internal.Utils.SerializeData<T>(value);
			}
		}
	}

	public class SendPackageStringAsk : SendPackageBaseAsk
	{
		public string PackageContents
		{
			get
			{
				return SerializedData;
			}
			set
			{
				// The string is sent as given, with no serialization, so it must already be in the
				// form the server expects.
				SerializedData = value;
			}
		}
	}
}
