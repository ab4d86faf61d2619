using AOT;
using System.Runtime.InteropServices;
using Swim.Social.Internal;
using UnityEngine;

namespace Swim.Social
{
  public class IAPVerificationAsk : Ask
  {
    //
    // Constructor
    //
    public IAPVerificationAsk() { }

    //
    // Properties
    //
    public EAppStore AppStore { get; internal set; }
    /// <summary>
    /// Setters are internal and getters private, so these inputs are only read when building the
    /// native call.
    /// </summary>
    internal string ProductID { private get; set; }
    internal double Price { private get; set; }
    internal string Currency { private get; set; }
    internal int Quantity { private get; set; }
    internal string Receipt { get; set; }
    internal string TransactionId { get; set; }
    internal string Signature { private get; set; }
    internal string UserId { private get; set; }

    //
    // Ask interface
    //
    protected override void OnExecutionStart()
    {
      // With no currency, the price is not sent at all, so Price is ignored. Currency needs no
      // NotNullString in the other branch, because it is non-empty there.
      if (string.IsNullOrEmpty (Currency))
      {
        // It is possible that C# marshalling will send a null string to objective C, therefore having a NullPointerException thrown.
        // Prevent this by sending an empty string instead
        NativeIAPVerificationFunctions.IAPVerificationNoPrice (AskID, m_cachedCallback_OnIAPVerificationComplete, (int)AppStore, Utils.NotNullString (ProductID), Quantity, Utils.NotNullString (Receipt), Utils.NotNullString (TransactionId), Utils.NotNullString (Signature), Utils.NotNullString (UserId));
      } else {
        // It is possible that C# marshalling will send a null string to objective C, therefore having a NullPointerException thrown.
        // Prevent this by sending an empty string instead
        NativeIAPVerificationFunctions.IAPVerification (AskID, m_cachedCallback_OnIAPVerificationComplete, (int)AppStore, Utils.NotNullString (ProductID), Price, Currency, Quantity, Utils.NotNullString (Receipt), Utils.NotNullString (TransactionId), Utils.NotNullString (Signature), Utils.NotNullString (UserId));
      }
    }

    //
    // Internal Methods: Internal to this class and to SWIM
    //
    internal void OnIAPVerificationComplete(string TransactionID, int Result, bool IsDuplicate, bool IsConsumed, bool Succeded)
    {
      Result_TransactionID = TransactionID;
      // The native int is cast without a range check, so a value outside EIAPVerificationResult is
      // stored as it is.
      Result_Code = (EIAPVerificationResult)Result;
      Result_Succeded = Succeded;
      Result_IsDuplicate = IsDuplicate;
      Result_IsConsumed = IsConsumed;
      // All result fields are set before this, so anything reacting to the finish sees the full
      // outcome.
      MarkAsFinished();
    }

    //
    // Public properties pertaining to the Ask result
    //
    public string Result_TransactionID { get; private set; }
    public EIAPVerificationResult Result_Code { get; private set; }
    public bool Result_Succeded { get; private set; }
    public bool Result_IsDuplicate { get; private set; }
    public bool Result_IsConsumed { get; private set; }

    //
    // Callbacks fired by native code to deliver SWIM events to Unity
    //

    private static readonly NativeIAPVerificationFunctions.OnIAPVerificationComplete m_cachedCallback_OnIAPVerificationComplete = Callback_OnIAPVerificationComplete;

    [MonoPInvokeCallback (typeof (NativeIAPVerificationFunctions.OnIAPVerificationComplete))]
    static void Callback_OnIAPVerificationComplete(uint AskID, [MarshalAs (UnmanagedType.LPStr)] string TransactionID, int Result, bool IsDuplicate, bool IsConsumed, bool Succeded)
    {
      // Removing the ask here means each ID is answered at most once. A repeat or unknown ID only
      // logs an error and changes no ask.
      IAPVerificationAsk Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<IAPVerificationAsk> (AskID);
      if (Ask == null)
      {
        Debug.LogError ("Callback_OnIAPVerificationComplete: Ask not found with id: " + AskID);
      }
      else
      {
        Ask.OnIAPVerificationComplete (TransactionID, Result, IsDuplicate, IsConsumed, Succeded);
      }
    }
  }
}
