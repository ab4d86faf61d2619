using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// The store purchase flow through the main menu's shop (ShopMenu): the gem packs' buy buttons, the billing
// stand-in (unpaid unless the test pays) and the social server stand-in's receipt verification (the start's shop is
// ShopVerificationOnSWIM), with the player's save in a temp folder.
public class ShopTests : GameDataTest
{
    static string Id(string productSuffix) { return ShopManager.GetProductIdPrefix() + productSuffix; }

    // The start: the first scene, the main menu, then the menu's shop button; the buy buttons register with the
    // shop half a second after they are shown.
    static void OpenShop()
    {
        TestScene.OpenMainMenu();
        GameObject.Find("ShopButton").GetComponent<Button>().onClick.Invoke();
        TestScene.Run(0.6f);
    }

    static Purchaser Pack(string pack)
    {
        return GameObject.Find(pack + "_Tile").GetComponentInChildren<Purchaser>();
    }

    static void Tap(Component button)
    {
        button.GetComponent<Button>().onClick.Invoke();
        TestScene.Run(0.1f);
    }

    static PurchaseEventArgs Delivery(Product product, string receipt, string transactionId)
    {
        typeof(Product).GetProperty("receipt").SetValue(product, receipt);
        typeof(Product).GetProperty("transactionID").SetValue(product, transactionId);
        return (PurchaseEventArgs)Activator.CreateInstance(typeof(PurchaseEventArgs), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { product }, null);
    }

    public ShopTests()
    {
        StandInStoreForTests.Reset();
        StandInStoreForTests.SetPrice(Id("small_hc"), 1.99m, "USD");
    }

    // Unpaid: the small gem pack's button shows its store price; a tap with the stand-in unpaid ends in the
    // failed path (PaymentDeclined to the button, which takes taps again) with nothing granted nor recorded.
    [Fact]
    public void UnpaidPurchase_FailsAndGrantsNothing()
    {
        OpenShop();
        Purchaser small = Pack("SMALL_HC");
        Assert.Equal("1.99 USD", small.GetComponentInChildren<Text>().text);
        PurchaseFailureReason? failure = null;
        bool completed = false;
        small.onPurchaseFailed.AddListener((product, reason) => failure = reason);
        small.onPurchaseComplete.AddListener(product => completed = true);

        Tap(small);

        Assert.Equal(PurchaseFailureReason.PaymentDeclined, failure);
        Assert.False(completed);
        Assert.Equal(0, GameData.Instance.getGems());
        Assert.Empty(GameData.Instance.GetVerifiedPurchasesIds());
        Assert.Equal(0, GameData.Instance.getTotalNumberOfPurchasedIAPS());
        Assert.Null(ShopManager.Instance.GetPurchaseArgs());
        Assert.True(small.IsPurchaserReady);
        Assert.False(ShopManager.Instance.IsNormalPurchase);
    }

    // Paid: the test pays the next purchase; the server verifies its receipt, the pack's 100 gems are granted and saved,
    // the purchase is recorded (verified id, count, dollars, analytics) and the button hears of the completion.
    // The store delivering the same transaction again grants nothing.
    [Fact]
    public void PaidPurchase_ValidatedAndGrantedOnce()
    {
        OpenShop();
        Purchaser small = Pack("SMALL_HC");
        int completions = 0;
        small.onPurchaseComplete.AddListener(product => completions++);
        StandInStoreForTests.PayNextPurchase(Id("small_hc"));

        Tap(small);

        Assert.IsType<ShopVerificationOnSWIM>(ShopManager.Instance);
        Assert.Equal(1, completions);
        Assert.Equal(100, GameData.Instance.getGems());
        Assert.Equal(new List<string> { "small_hc" }, GameData.Instance.GetVerifiedPurchasesIds());
        Assert.Equal(1, GameData.Instance.getTotalNumberOfPurchasedIAPS());
        Assert.Equal(1.99f, GameData.Instance.getTotalUSDSpent(), 3);
        Assert.Contains(SWRVE.SentItems, item => item.StartsWith("iap " + Id("small_hc") + " x1 1.99 USD") && item.Contains("HC=100"));
        Assert.True(small.IsPurchaserReady);

        PurchaseEventArgs delivered = ShopManager.Instance.GetPurchaseArgs();
        Assert.Equal(Id("small_hc"), delivered.purchasedProduct.definition.id);
        ShopManager.Instance.ProcessPurchase(delivered);
        Assert.Equal(1, completions);
        Assert.Equal(100, GameData.Instance.getGems());
        Assert.Equal(1, GameData.Instance.getTotalNumberOfPurchasedIAPS());

        EngineHost.Reset();
        Assert.Equal(100, new GameObject("GameCore").AddComponent<GameData>().getGems());
    }

    // Restore: on a new install (a new save) the restore button asks the store, which delivers the paid pack
    // again; the server knows its transaction, so the consumable pack is refused as a duplicate and nothing is
    // granted again. The restore finishes: the button takes taps again and the shop is out of restoring.
    [Fact]
    public void Restore_RedeliversAndFinishes_ServerRefusesTheDuplicate()
    {
        OpenShop();
        StandInStoreForTests.PayNextPurchase(Id("small_hc"));
        Tap(Pack("SMALL_HC"));
        Assert.Equal(100, GameData.Instance.getGems());
        EngineHost.Reset();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", System.IO.Path.Combine(SaveFolder, "reinstall"));
        OpenShop();
        PurchaseFailureReason? failure = null;
        Pack("SMALL_HC").onPurchaseFailed.AddListener((product, reason) => failure = reason);
        Purchaser restore = GameObject.Find("RestoreButton").GetComponent<Purchaser>();

        Tap(restore);

        Assert.Equal(PurchaseFailureReason.DuplicateTransaction, failure);
        Assert.Equal(0, GameData.Instance.getGems());
        Assert.Empty(GameData.Instance.GetVerifiedPurchasesIds());
        Assert.True(restore.IsPurchaserReady);
        Assert.False(ShopManager.Instance.isRestore);
    }

    // A paid receipt delivered for a purchase it is not of is refused (failed path, nothing granted): another
    // product's valid receipt, a receipt whose purchase data was edited (its signature no longer matches), and
    // the right product's receipt under another transaction id.
    [Theory]
    [InlineData("foreign")]
    [InlineData("forged")]
    [InlineData("otherTransaction")]
    public void ReceiptOfAnotherPurchase_IsRefused(string kind)
    {
        OpenShop();
        StandInStoreForTests.PayNextPurchase(Id("medium_hc"));
        Tap(Pack("MEDIUM_HC"));
        Product paid = ShopManager.Instance.GetPurchaseArgs().purchasedProduct;
        Assert.Equal(275, GameData.Instance.getGems());

        Purchaser target = Pack(kind == "otherTransaction" ? "MEDIUM_HC" : "COLLOSAL_HC");
        PurchaseFailureReason? failure = null;
        target.onPurchaseFailed.AddListener((product, reason) => failure = reason);
        Product product = ShopManager.Instance.GetProduct(target.ProductID);
        string receipt = kind == "forged" ? paid.receipt.Replace("medium_hc", "collosal_hc") : paid.receipt;
        ShopManager.Instance.ProcessPurchase(Delivery(product, receipt, "GPA.FORGED.000001"));
        TestScene.Run(0.1f);

        Assert.Equal(PurchaseFailureReason.SignatureInvalid, failure);
        Assert.Equal(275, GameData.Instance.getGems());
        Assert.Equal(new List<string> { "medium_hc" }, GameData.Instance.GetVerifiedPurchasesIds());
        Assert.Equal(1, GameData.Instance.getTotalNumberOfPurchasedIAPS());
    }

    // The buy path's error branches: offline, the shop's popup says so and nothing is bought; a product the store
    // lacks tells the store is unavailable and the button takes taps again.
    [Fact]
    public void OfflineOrUnknownProduct_ShowsThePopupAndBuysNothing()
    {
        OpenShop();
        PopupHandler popup = ShopManager.Instance.Popup;
        StandInStoreForTests.PayNextPurchase(Id("small_hc"));
        EngineHost.InternetReachability = NetworkReachability.NotReachable;
        Tap(Pack("SMALL_HC"));
        Assert.True(popup.IsOpened());
        Assert.Equal("NO_INTERNET_CONNECTION", popup.titleText.text);
        Assert.Equal(0, GameData.Instance.getGems());
        popup.firstButtonText.transform.parent.GetComponent<Button>().onClick.Invoke();

        EngineHost.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Purchaser small = Pack("SMALL_HC");
        small.ChangeProductID("none");
        Tap(small);
        Assert.Equal("SHOP_NOT_INITIALIZED", popup.titleText.text);
        Assert.True(small.IsPurchaserReady);
        Assert.Equal(0, GameData.Instance.getGems());
    }

    // A spend refused for want of gems tells the player how many are missing; the popup's first button opens the shop.
    [Fact]
    public void NotEnoughGems_TellsTheShortfallAndOpensTheShop()
    {
        OpenShop();
        GameObject.Find("ShopPanel").SetActive(false);

        GameData.Instance.notEnoughGemsForPurchase(6);

        PopupHandler popup = ShopManager.Instance.Popup;
        Assert.Equal("NOT_ENOUGH_GEMS", popup.titleText.text);
        Assert.Equal("6", popup.messageText.text);
        popup.firstButtonText.transform.parent.GetComponent<Button>().onClick.Invoke();
        Assert.True(ShopManager.Instance.ShopPanel.activeSelf);
        Assert.False(popup.IsOpened());
    }

    // Offer prices: the average of the verified purchases' dollar prices picks the offer tiers, and an offer's
    // discount compares its items' dollar value, in local currency at the store's rate, with its store price.
    [Fact]
    public void PurchaseCostsAndOfferDiscount()
    {
        StandInStoreForTests.SetPrice(Id("spe_off_s"), 2.50m, "EUR");
        StandInStoreForTests.SetPrice(Id("spe_off_m"), 4.00m, "EUR");
        OpenShop();
        StandInStoreForTests.PayNextPurchase(Id("small_hc"));
        StandInStoreForTests.PayNextPurchase(Id("large_hc"));
        Tap(Pack("SMALL_HC"));
        Tap(Pack("LARGE_HC"));

        Assert.Equal(5.99f, ShopManager.Instance.GetAverageDollarPurchaseCost(), 3);
        Assert.Equal(2.99f / 2.50f, ShopManager.Instance.GetLocalCurrencyToDollarConversionRate(), 4);
        ShopItem item = ScriptableObject.CreateInstance<ShopItem>();
        item.ValueInCents = 1000;
        ShopOffer offer = new ShopOffer { TransactionIdSuffix = "spe_off_m", ShopItems = new List<ShopItem> { item } };
        // $10 is 8.36 EUR; 4.00 EUR is 52 % off.
        Assert.Equal("52%", ShopOffersManager.Instance.GetOfferPercentageDiscount(offer));
    }
}
