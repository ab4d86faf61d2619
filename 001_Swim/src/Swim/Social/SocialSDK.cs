using System;
using System.Collections.Generic;
using Swim.Social.Internal;
using UnityEngine.Purchasing;

namespace Swim.Social
{
	/// <summary>
	/// Entry point of the SDK. It owns the pending asks, so the static native callbacks can find
	/// the ask that a reply belongs to through SocialSDK.Instance.Asks.
	/// </summary>
	public class SocialSDK
	{
		private static SocialSDK instance = null;

		/// <summary>
		/// Created on first use, so a callback never finds it missing.
		/// </summary>
		public static SocialSDK Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new SocialSDK();
				}
				return instance;
			}
		}

		/// <summary>
		/// Every ask is registered here before its native request is made, and removed again by
		/// the callback that answers it.
		/// </summary>
		internal AskManager Asks { get; private set; }

		private SocialSDK()
		{
			Asks = new AskManager();
		}

		/// <summary>
		/// Sends a store purchase's receipt to the server for verification and starts the ask. A Unity IAP
		/// receipt is an envelope {"Store", "TransactionID", "Payload"}; a Google Play payload holds the
		/// purchase json and its signature, which the server checks.
		/// </summary>
		public IAPVerificationAsk IAPVerification(PurchaseEventArgs args, string transactionID)
		{
			Product product = args.purchasedProduct;
			Dictionary<string, object> receipt = MiniJson.JsonDecode(product.receipt) as Dictionary<string, object>;
			Dictionary<string, object> payload = MiniJson.JsonDecode(ReadString(receipt, "Payload")) as Dictionary<string, object>;
			EAppStore store;
			if (!Enum.TryParse(ReadString(receipt, "Store"), out store))
			{
				store = EAppStore.Unknown;
			}

			IAPVerificationAsk ask = Asks.CreateAsk<IAPVerificationAsk>();
			ask.AppStore = store;
			ask.ProductID = product.definition.id;
			ask.Price = (double)product.metadata.localizedPrice;
			ask.Currency = product.metadata.isoCurrencyCode;
			ask.Quantity = 1;
			ask.Receipt = ReadString(payload, "json");
			ask.Signature = ReadString(payload, "signature");
			ask.TransactionId = transactionID;
			ask.StartExecution();
			return ask;
		}

		/// <summary>
		/// Tells the server that a verified transaction's items were granted, and starts the ask.
		/// </summary>
		public IAPConsumeAsk IAPConsume(EAppStore appStore, string transactionID)
		{
			IAPConsumeAsk ask = Asks.CreateAsk<IAPConsumeAsk>();
			ask.AppStore = appStore;
			ask.TransactionId = transactionID;
			ask.StartExecution();
			return ask;
		}

		private static string ReadString(Dictionary<string, object> json, string key)
		{
			object value;
			return json != null && json.TryGetValue(key, out value) ? value as string : null;
		}
	}
}
