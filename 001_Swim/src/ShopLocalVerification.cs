/*
 * Checks a Unity IAP purchase receipt on the device and, when it matches the purchased product,
 * reports the purchase to analytics and updates the stored spending totals. VerifyPurchase reads
 * the unified receipt JSON, builds a reward summary from the shop items, then validates the
 * receipt with CrossPlatformValidator. Each validated receipt whose product ID and transaction ID
 * equal the purchase's triggers a SWRVE IAP event, SendUserProperties and an AppsFlyer purchase
 * event. SendUserProperties reads and updates GameData totals, sends them, then saves the player
 * data.
 */
using System.Collections.Generic;
using System.Linq;
using VGAppsFlyer;
using FennoRen.Manager;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public static class ShopLocalVerification
{
    private static void SendUserProperties(string productId)
    {
        // One timestamp is shared by the DateLastIAP property and the stored last-IAP time, so the
        // two always agree.
        var timestamp = Utils.getSystemTimestamp();
        // The counter is raised before TotalIAPS reads it, so the sent count includes this
        // purchase.
        GameData.Instance.increaseTotalNumberOfPurchasedIAPS();

        // Adds this product's dollar price to the stored total, e.g. 10.00 + 4.99 = 14.99, which
        // is both sent and persisted below.
        var totalUSDSpent =
            GameData.Instance.getTotalUSDSpent() + ShopManager.Instance.GetProductDollarPrice(productId);
        SWRVE.userPropertiesBuilder.SetUserPropertiesToSendIfChanged("TotalUSDSpent", totalUSDSpent);
        SWRVE.userPropertiesBuilder.SetUserPropertiesToSendIfChanged("DateLastIAP",
            Utils.getDateTimeFromTimestamp(timestamp).ToString());
        SWRVE.userPropertiesBuilder.SetUserPropertiesToSendIfChanged("LastPurchasedIAP", productId);
        SWRVE.userPropertiesBuilder.SetUserPropertiesToSendIfChanged("TotalIAPS",
            GameData.Instance.getTotalNumberOfPurchasedIAPS());

        SWRVE.SendUserAttributes(true);

        GameData.Instance.setLastIAPTimestamp(timestamp);
        GameData.Instance.setTotalUSDSpent(totalUSDSpent);
        GameData.Instance.savePlayerData();
    }

    public static bool VerifyPurchase(PurchaseEventArgs args,List<ShopItem> items)
    {
        string subId = args.purchasedProduct.definition.id;
        string store,  transactionID, payload;
        string receipt = string.Empty;
        string presec = string.Empty;
        transactionID = args.purchasedProduct.transactionID;
        receipt = args.purchasedProduct.receipt;
        // These key lookups and casts sit outside the try, so a receipt lacking Store or Payload
        // throws to the caller instead of returning false.
        var receiptDict = (Dictionary<string, object>) MiniJson.JsonDecode(receipt);
        store = (string) receiptDict["Store"];
        payload = (string) receiptDict["Payload"];
        IapRewards rewards = createRewardInformations(items);
        var dict = (Dictionary<string, object>) MiniJson.JsonDecode(payload);
        // From here receipt holds the payload's json field; the validator below still gets the
        // original unified receipt.
        receipt = (string) dict["json"];
        presec = (string) dict["signature"];
        bool matched = false;
        try
        {
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
                AppleTangle.Data(), "com.fennoren.outerpioneer");
                
            var res = validator.Validate( args.purchasedProduct.receipt);
            
            foreach (IPurchaseReceipt productReceipt in res)
            {
                // Both IDs must match; if several receipts match, the events and property updates
                // run once per match.
                if (subId == productReceipt.productID && transactionID == productReceipt.transactionID)
                {
                    matched = true;
                    SWRVE.SendIAPEvent(1, subId, (float)args.purchasedProduct.metadata.localizedPrice,
                    args.purchasedProduct.metadata.isoCurrencyCode, receipt, presec,
                    transactionID, rewards);
                    SendUserProperties(subId);
                    AppsFlyerIntegration.TrackPurchaseWithValidationAndroid(presec, receipt,
                        args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode);
                }
            }
        }
        catch (IAPSecurityException)
        {
            // A failed validation returns false; with no matching receipt, matched stays false.
            return false;
        }
        return matched;
    }
    
    private static IapRewards createRewardInformations(List<ShopItem> items)
    {
        var rewards = new IapRewards();
        var itemsDictionaryToSend = new Dictionary<string, int>();
        // Null items yield zero currencies and no item entries.
        int gemsAmount = items != null ? items.Sum(x => x.GemsAmount) : 0;
        int coinsAmount = items != null ? items.Sum(x => x.CoinsAmount) : 0;
        if (items != null)
        {
            // Counts items per name, e.g. Skin, Skin, Boost gives Skin:2 and Boost:1.
            itemsDictionaryToSend = items.GroupBy(g => g.Name)
                .ToDictionary(x => x.Key, Enumerable.Count);
        }

        foreach (var pair in itemsDictionaryToSend)
        {
            rewards.AddShopItem(pair.Key, pair.Value);
        }

        // Currencies are added only when their total is positive.
        if (coinsAmount > 0)
        {
            rewards.AddCurrency("SC", coinsAmount);
        }

        if (gemsAmount > 0)
        {
            rewards.AddCurrency("HC",gemsAmount);
        }

        return rewards;
    }
}
