/*
 * Forwards in-app purchase receipt verification and consumption to the SocialSDKWrapper native
 * library. IAPVerification sends price and currency, and IAPVerificationNoPrice sends the same
 * fields without them; both report through OnIAPVerificationComplete. IAPConsume reports through
 * OnIAPConsumeComplete with only the AskID and a success flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Swim.Social.Internal
{
	internal class NativeIAPVerificationFunctions
	{
		[DllImport ("SocialSDKWrapper")]
		public static extern void IAPVerification(uint AskID, OnIAPVerificationComplete Delegate, int StoreID, [MarshalAs(UnmanagedType.LPStr)] string ProductId, double Price, [MarshalAs(UnmanagedType.LPStr)] string Currency, int Qunatity, [MarshalAs(UnmanagedType.LPStr)] string Receipt, [MarshalAs(UnmanagedType.LPStr)] string TransactionId, [MarshalAs(UnmanagedType.LPStr)] string Signature, [MarshalAs(UnmanagedType.LPStr)] string UserId);

		[DllImport ("SocialSDKWrapper")]
		public static extern void IAPVerificationNoPrice(uint AskID, OnIAPVerificationComplete Delegate, int StoreID, [MarshalAs(UnmanagedType.LPStr)] string ProductId, int Qunatity, [MarshalAs(UnmanagedType.LPStr)] string Receipt, [MarshalAs(UnmanagedType.LPStr)] string TransactionId, [MarshalAs(UnmanagedType.LPStr)] string Signature, [MarshalAs(UnmanagedType.LPStr)] string UserId);

		[DllImport ("SocialSDKWrapper")]
		public static extern void IAPConsume(uint AskID, OnIAPConsumeComplete Delegate, int StoreID, [MarshalAs(UnmanagedType.LPStr)] string TransactionID);

		/// <summary>
		/// Unlike most callbacks here, this one has no Label; the AskID and TransactionID identify
		/// the purchase, and IsDuplicate and IsConsumed sit alongside Succeded.
		/// </summary>
		public delegate void OnIAPVerificationComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string TransactionID, int Result, bool IsDuplicate, bool IsConsumed, bool Succeded);
		public delegate void OnIAPConsumeComplete(uint AskID, bool Succeded);
	}
}
