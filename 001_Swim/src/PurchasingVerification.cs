/*
 * Checks a completed store purchase against its receipt and, when they match, reports it to the
 * Swrve and AppsFlyer services and updates the player's spending totals. VerifyPurchase decodes
 * the receipt and its payload and builds a reward summary from the granted shop items. It then
 * validates the receipt with Unity's CrossPlatformValidator. For each validated receipt matching
 * the purchase's product and transaction ids, it sends the Swrve IAP event, calls
 * SendUserProperties and tracks the purchase with AppsFlyer. SendUserProperties reads and writes
 * GameData totals and then saves player data.
 */
using System;
using System.Collections.Generic;

using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System.Linq;
using VGAppsFlyer;

public static  class PurchasingVerification
{
    /// <summary>
    /// The purchase count is raised before TotalIAPS is read, so the property includes this
    /// purchase. The new total is the stored total plus this product's dollar price; a stored 4.99
    /// plus 1.99 gives 6.98, which is sent to Swrve first and then saved with the timestamp.
    /// </summary>
    private static void SendUserProperties(string productId)
    {
        long lastIAPTimestamp_long = Utils.getSystemTimestamp();
        GameData.Instance.increaseTotalNumberOfPurchasedIAPS();
        float USDSpent = GameData.Instance.getTotalUSDSpent() + ShopManager.Instance.GetProductDollarPrice(productId);
        SWRVE.userPropertiesBuilder.SetUserPropertiesToSendIfChanged("TotalUSDSpent", USDSpent);
        SWRVE.userPropertiesBuilder.SetUserPropertiesToSendIfChanged("DateLastIAP", Utils.getDateTimeFromTimestamp(lastIAPTimestamp_long).ToString());
        SWRVE.userPropertiesBuilder.SetUserPropertiesToSendIfChanged("LastPurchasedIAP", productId);
        SWRVE.userPropertiesBuilder.SetUserPropertiesToSendIfChanged("TotalIAPS", GameData.Instance.getTotalNumberOfPurchasedIAPS());
        SWRVE.SendUserAttributes(true);

        GameData.Instance.setLastIAPTimestamp(lastIAPTimestamp_long);
        GameData.Instance.setTotalUSDSpent(USDSpent);
        GameData.Instance.savePlayerData();
    }
    /// <summary>
    /// Returns true only when at least one validated receipt matches both ids; an
    /// IAPSecurityException gives false. Receipt and payload decoding run outside the try, so a
    /// missing key or wrong type there reaches the caller. Each matching receipt sends its own
    /// events and user properties.
    /// </summary>
    public static bool VerifyPurchase(PurchaseEventArgs args, List<ShopItem> items)
    {
        string productId = args.purchasedProduct.definition.id;
        string transactionId;
        string signature = string.Empty; ;
        string jsonData = string.Empty;
        string receipt;
        transactionId = args.purchasedProduct.transactionID;
        receipt = args.purchasedProduct.receipt;
        // Deserialize receipt
        var wrappedReceipt = (Dictionary<string, object>)MiniJson.JsonDecode(receipt);
        var store = (string)wrappedReceipt["Store"];
        string payload = (string)wrappedReceipt["Payload"];

        // Built before validation, and used only in the Swrve event.
        IapRewards iapRewards = createRewardInformations(items);
        var gpDetails = (Dictionary<string, object>)MiniJson.JsonDecode((string)payload);
        jsonData = (string)gpDetails["json"];
        signature = (string)gpDetails["signature"];

        bool matchedReceipt = false;
        try
        {

            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), UnityEngine.Application.bundleIdentifier);

            IPurchaseReceipt[] result = validator.Validate(args.purchasedProduct.receipt);
            // Loop through the items in the result.
            foreach (var productReceipt in result)
            {
                // If the purchased product is the product that we bought and the transaction ids correspond
                // Purchase is good and we can validate
                if (productId == productReceipt.productID && transactionId == productReceipt.transactionID)
                {
                    matchedReceipt = true;
                    SWRVE.SendIAPEvent(
                        1,
                        productId,
                        (float)args.purchasedProduct.metadata.localizedPrice,
                        args.purchasedProduct.metadata.isoCurrencyCode,
                        jsonData,
                        signature,
                        transactionId,
                        iapRewards);

                    SendUserProperties(productId);

                    // purchase with verification
                    AppsFlyerIntegration.TrackPurchaseWithValidationAndroid(signature, jsonData, args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode);
                }

            }
        }
        catch (IAPSecurityException)
        {
            return false;
        }
		return matchedReceipt;
    }

    /// <summary>
    /// Counts items per Name and sums GemsAmount into HC and CoinsAmount into SC, adding each
    /// currency only when positive. For example, two items named A with 10 and 5 gems plus one B
    /// with 100 coins give A:2, B:1, SC 100 and HC 15. A null list yields an empty reward object.
    /// </summary>
    private static IapRewards createRewardInformations(List<ShopItem> items)
    {
        IapRewards rewardsObject = new IapRewards();

        Dictionary<string, int> nameAmountItems = new Dictionary<string, int>();
        int currencyHC = items != null ? items.Sum(x => x.GemsAmount) : 0;
        int currencySC = items != null ? items.Sum(x => x.CoinsAmount) : 0;

		if (items != null)
		{
			nameAmountItems = items.GroupBy(g => g.Name).ToDictionary(x => x.Key, x => x.Count());
		}

        foreach (KeyValuePair<string, int> obj in nameAmountItems)
        {
            rewardsObject.AddShopItem(obj.Key, obj.Value);
        }

        if (currencySC > 0)
        {
            rewardsObject.AddCurrency(CurrenciesID.CURRENCY_ID_SC, currencySC);
        }
        if (currencyHC > 0)
        {
            rewardsObject.AddCurrency(CurrenciesID.CURRENCY_ID_HC, currencyHC);
        }

        return rewardsObject;
    }
}
