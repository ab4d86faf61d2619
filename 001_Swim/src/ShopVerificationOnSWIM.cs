/*
 * Verifies shop purchases in a coroutine. It reads the store receipt and checks it locally for a
 * transaction ID and quantity. It then waits on a remote verification call and decides whether to
 * grant, restore or refuse the purchase. An accepted purchase is recorded, reported to analytics
 * with its reward summary unless it is a restore, processed, and then consumed through a second
 * remote call. Awake registers this instance as the shop's verification handler, and the inherited
 * IsPurchase flag and the purchaser's ready flag change according to the result.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Swim.Social;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using SelroVex;
using VGAppsFlyer;

public class ShopVerificationOnSWIM : ShopManager
{
	protected override void Awake()
	{
		base.Awake();
		VerificationOnSWIM = this;
	}

	public IEnumerator PurchaseVerification(PurchaseEventArgs args, bool isRestoreTransaction,
		string productIdSuffix, float productDollarPrice, List<ShopItem> items)
	{
		var productID = args.purchasedProduct.definition.id;
		var transactionID = args.purchasedProduct.transactionID;
		var receipt = args.purchasedProduct.receipt;
		// The receipt is a JSON wrapper whose Payload field is itself JSON holding json and
		// signature; a missing key throws.
		var wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(receipt);
		var store = (string)wrapper["Store"];
		var payload = (string)wrapper["Payload"];
		var reciptTransactionID = string.Empty;
		var quantity = 0;
		var rewards = CreateRewardInformations(items);
		
		var details = (Dictionary<string, object>)MiniJson.JsonDecode(payload);
		var receiptJson = (string)details["json"];
		var signature = (string)details["signature"];

		var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), "com.fennoren.outerpioneer");

		// A receipt that does not validate here is left to the server, which refuses it.
		IPurchaseReceipt[] result = new IPurchaseReceipt[0];
		// If local validation fails, the result stays empty, so the transaction ID stays empty and
		// the quantity stays 0.
		try
		{
			result = validator.Validate(args.purchasedProduct.receipt);
		}
		catch (IAPSecurityException)
		{
		}

		// Only receipts matching the purchased product ID set these values, the last match wins,
		// and only Apple receipts supply a quantity.
		foreach (IPurchaseReceipt each in result)
		{
			// The Product ID should be set by unity and will be returned as the correct one regardles of platform.
			// But we can check amd make sure the product ID is the correct one.

			if (each is AppleInAppPurchaseReceipt && ((AppleInAppPurchaseReceipt)each).productID == args.purchasedProduct.definition.id)
			{
				reciptTransactionID = ((AppleInAppPurchaseReceipt)each).transactionID;
				quantity = ((AppleInAppPurchaseReceipt)each).quantity;
			}
			if (each is GooglePlayReceipt && ((GooglePlayReceipt)each).productID == args.purchasedProduct.definition.id)
			{
				reciptTransactionID = ((GooglePlayReceipt)each).transactionID;
			}
		}

		var reason = PurchaseFailureReason.Unknown;

		var verificationAsk = SocialSDK.Instance.IAPVerification(args, transactionID);
		yield return verificationAsk;

		var didValidate = false;
		// With remote results switched off, every purchase is accepted.
		if (SWIMManager.Instance.UseSwimIAPVerificationResults == false)
		{
			didValidate = true;
		}
		else if (verificationAsk.Result_Code == EIAPVerificationResult.Invalid)
		{
			reason = PurchaseFailureReason.SignatureInvalid;
			didValidate = false;
		}
		else if (verificationAsk.Result_IsDuplicate)
		{
			// A duplicate is accepted as a manual consume when no purchase is in progress and an
			// offer is pending, and as a restore for non-consumables; any other duplicate is
			// refused.
			if (IsPurchase == false && GameData.Instance.CurrentOfferItems != null && !string.IsNullOrEmpty(GameData.Instance.CurrentOfferName))
			{
				IsPurchase = true;
				ShopManager.Instance.gameObject.GetComponent<Purchaser>().IsPurchaserReady = true;
				isRestoreTransaction = false; // Trying to consume manually.
				didValidate = true;
			}
			else if (args.purchasedProduct.definition.type == ProductType.NonConsumable)
			{
				isRestoreTransaction = true;
				IsPurchase = false;
				didValidate = true;
			}
			else
			{
				reason = PurchaseFailureReason.DuplicateTransaction;
				didValidate = false;
			}
		}
		else
		{
			// The ready flag takes the value IsPurchase had before the next line updates it.
			ShopManager.Instance.gameObject.GetComponent<Purchaser>().IsPurchaserReady = IsPurchase;
			IsPurchase = isRestoreTransaction ? false : true;
			didValidate = true;
		}

		// A refusal reports its reason to the shop and stops before anything is granted.
		if (!didValidate)
		{
			if (reason != PurchaseFailureReason.Unknown)
			{
				ShopManager.Instance.OnPurchaseFailed(args.purchasedProduct, reason);
			}
			yield break;
		}

		GameData.Instance.AddVerifiedPurchase(productIdSuffix, productDollarPrice);

		// Restores are not reported as new purchases.
		if (!isRestoreTransaction)
		{
			SendDataToSWRVE(productID, args, receiptJson, signature,
				rewards, reciptTransactionID, quantity, store, payload);
		}

		ProcessPurchaseInternal(args, isRestoreTransaction);

		// Consumption uses the store and transaction ID from the remote result, after the purchase
		// has been processed.
		var consumeAsk = SocialSDK.Instance.IAPConsume(verificationAsk.AppStore, verificationAsk.Result_TransactionID);
		yield return consumeAsk;
	}

	/// <summary>
	/// Builds one reward entry per distinct item name with its count, and adds summed coins and
	/// gems as currencies when above zero; e.g. two items named A with 50 gems each give A×2 and
	/// 100 gems. A null list gives empty rewards.
	/// </summary>
	private static IapRewards CreateRewardInformations(List<ShopItem> items)
	{
		var rewards = new IapRewards();
		var itemsCount = new Dictionary<string, int>();
		var gemsAmount = items != null ? items.Sum(x => x.GemsAmount) : 0;
		var coinsAmount = items != null ? items.Sum(x => x.CoinsAmount) : 0;
		
		if (items != null)
		{
			itemsCount = items.GroupBy(g => g.Name).ToDictionary(x => x.Key, Enumerable.Count);
		}

		foreach (var item in itemsCount)
		{
			rewards.AddShopItem(item.Key, item.Value);
		}
		
		if (coinsAmount > 0)
		{
			rewards.AddCurrency("SC", coinsAmount);
		}

		if (gemsAmount > 0)
		{
			rewards.AddCurrency("HC", gemsAmount);
		}
		return rewards;
	}

	private void SendUserProperties(string productId)
	{
		var timestamp = Utils.getSystemTimestamp();
		// The count goes up before the properties are sent, so the total sent includes this
		// purchase.
		GameData.Instance.increaseTotalNumberOfPurchasedIAPS();
		// Adds this product's price to the stored total, which is then sent and saved.
		var dollarsSpent = GameData.Instance.getTotalUSDSpent() + ShopManager.Instance.GetProductDollarPrice(productId);
		SWRVE.userPropertiesBuilder.SetUserPropertiesToSendIfChanged("TotalUSDSpent", dollarsSpent);
		SWRVE.userPropertiesBuilder.SetUserPropertiesToSendIfChanged("DateLastIAP", Utils.getDateTimeFromTimestamp(timestamp).ToString());
		SWRVE.userPropertiesBuilder.SetUserPropertiesToSendIfChanged("LastPurchasedIAP", productId);
		SWRVE.userPropertiesBuilder.SetUserPropertiesToSendIfChanged("TotalIAPS", GameData.Instance.getTotalNumberOfPurchasedIAPS());
		SWRVE.SendUserAttributes(true);

		GameData.Instance.setLastIAPTimestamp(timestamp);
		GameData.Instance.setTotalUSDSpent(dollarsSpent);
		GameData.Instance.savePlayerData();
	}

	private void SendDataToSWRVE(string productID, PurchaseEventArgs args,
		string receiptJson, string signature,
		IapRewards rewards, string reciptTransactionID, int quantity, string store, string payload)
	{
		SWRVE.SendIAPEvent(1, productID, (float) args.purchasedProduct.metadata.localizedPrice,
			args.purchasedProduct.metadata.isoCurrencyCode, receiptJson,
			signature, reciptTransactionID, rewards);
		SendUserProperties(productID);

		// Also reports the purchase, with its signature and receipt, to attribution tracking.
		AppsFlyerIntegration.TrackPurchaseWithValidationAndroid(signature, receiptJson,
			args.purchasedProduct.metadata.localizedPrice,
			args.purchasedProduct.metadata.isoCurrencyCode);
	}
}
