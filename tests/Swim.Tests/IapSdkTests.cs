using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using Swim.Social;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// Server-side IAP verification and consumption: the shop as ShopVerificationOnSWIM, the billing stand-in
// (unpaid unless the test pays) and the social SDK's native stand-in, which verifies receipts from their text.
public class IapSdkTests : GameDataTest, IDisposable
{
    static string Id(string productSuffix) { return ShopManager.GetProductIdPrefix() + productSuffix; }

    // Frames of the game; the SDK's ticker delivers the server's answers in each.
    static void Run(float seconds) { TestScene.Run(seconds); }

    static T Answer<T>(T ask) where T : Ask
    {
        Run(0.1f);
        Assert.True(ask.IsFinished);
        return ask;
    }

    static PurchaseEventArgs Delivery(Product product, string receipt, string transactionId)
    {
        typeof(Product).GetProperty("receipt").SetValue(product, receipt);
        typeof(Product).GetProperty("transactionID").SetValue(product, transactionId);
        return (PurchaseEventArgs)Activator.CreateInstance(typeof(PurchaseEventArgs), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { product }, null);
    }

    readonly ShopVerificationOnSWIM shop;
    readonly Purchaser button;
    PurchaseFailureReason? failure;
    int completions;

    // The scene: the game's core, SWIMManager with server verification on, and the shop object with its
    // verification on SWIM and the small gem pack's buy button.
    public IapSdkTests()
    {
        ConfigurableSDKSettings settings = ScriptableObject.CreateInstance<ConfigurableSDKSettings>();
        settings.AppId = 42;
        settings.ServerAddress = "localhost";
        SocialSDK.Instance.CleanUp();
        SocialSDK.Instance.Setup(settings);
        SocialSDK.Instance.Start(true);
        StandInStoreForTests.Reset();
        StandInStoreForTests.SetPrice(Id("small_hc"), 1.99m, "USD");
        new GameObject("GameCore").AddComponent<GameData>();
        new GameObject("SWIMManager").AddComponent<SWIMManager>().UseSwimIAPVerificationResults = true;
        GameObject shopObject = new GameObject("ShopManager");
        shop = shopObject.AddComponent<ShopVerificationOnSWIM>();
        button = shopObject.AddComponent<Purchaser>();
        button.ChangeProductID(Id("small_hc"));
        button.onPurchaseFailed.AddListener((product, reason) => failure = reason);
        button.onPurchaseComplete.AddListener(product => completions++);
        Run(0.6f);
    }

    public new void Dispose()
    {
        SocialSDK.Instance.CleanUp();
        base.Dispose();
    }

    PurchaseEventArgs BuyPaidSmallPack()
    {
        StandInStoreForTests.PayNextPurchase(Id("small_hc"));
        button.BuyProductID(button.ProductID);
        Run(0.2f);
        return ShopManager.Instance.GetPurchaseArgs();
    }

    // A paid purchase is verified by the server, its 100 gems granted and recorded, and its transaction
    // consumed there; the same transaction verified again is a consumed duplicate, and the shop refuses it (its
    // verification run with no items, which threw before the null check).
    [Fact]
    public void PaidPurchase_VerifiedOnServerGrantedAndConsumed_RepeatRefused()
    {
        PurchaseEventArgs paid = BuyPaidSmallPack();

        Assert.Equal(1, completions);
        Assert.Null(failure);
        Assert.Equal(100, GameData.Instance.getGems());
        Assert.Equal(new List<string> { "small_hc" }, GameData.Instance.GetVerifiedPurchasesIds());
        IAPVerificationAsk again = Answer(SocialSDK.Instance.IAPVerification(paid, paid.purchasedProduct.transactionID));
        Assert.Equal(EIAPVerificationResult.Valid, again.Result_Code);
        Assert.True(again.Result_IsDuplicate);
        Assert.True(again.Result_IsConsumed);
        Assert.Equal(paid.purchasedProduct.transactionID, again.Result_TransactionID);

        shop.StartCoroutine(shop.PurchaseVerification(paid, false, "small_hc", 1.99f, null));
        Run(0.2f);

        Assert.Equal(PurchaseFailureReason.DuplicateTransaction, failure);
        Assert.Equal(1, completions);
        Assert.Equal(100, GameData.Instance.getGems());
        Assert.Single(GameData.Instance.GetVerifiedPurchasesIds());
    }

    // An unpaid purchase gets no receipt and never reaches the server: it fails and grants nothing.
    [Fact]
    public void UnpaidPurchase_FailsWithNothingGranted()
    {
        button.BuyProductID(button.ProductID);
        Run(0.2f);

        Assert.Equal(PurchaseFailureReason.PaymentDeclined, failure);
        Assert.Equal(0, completions);
        Assert.Equal(0, GameData.Instance.getGems());
    }

    // The server refuses (Invalid, no duplicate) a receipt that is not the one of the paid purchase asked about:
    // a receipt edited into another product's (its signature no longer matches), one with its signature dropped,
    // the paid receipt asked as another transaction or as another product.
    [Theory]
    [InlineData("edited")]
    [InlineData("unsigned")]
    [InlineData("otherTransaction")]
    [InlineData("otherProduct")]
    public void ReceiptNotOfThePaidPurchase_IsInvalid(string kind)
    {
        PurchaseEventArgs paid = BuyPaidSmallPack();
        Product product = paid.purchasedProduct;
        string receipt = product.receipt;
        string transaction = product.transactionID;
        switch (kind)
        {
            case "edited":
                product = ShopManager.Instance.GetProduct(Id("huge_hc"));
                receipt = receipt.Replace("small_hc", "huge_hc");
                break;
            case "unsigned": receipt = Regex.Replace(receipt, "signature\\\\\":\\\\\"[0-9a-f]+", "signature\\\":\\\""); break;
            case "otherTransaction": transaction = "GPA.STANDIN.999999"; break;
            case "otherProduct": product = ShopManager.Instance.GetProduct(Id("medium_hc")); break;
        }

        IAPVerificationAsk ask = Answer(SocialSDK.Instance.IAPVerification(Delivery(product, receipt, transaction), transaction));

        Assert.Equal(EIAPVerificationResult.Invalid, ask.Result_Code);
        Assert.False(ask.Result_IsDuplicate);
    }

    // Consumption is once per verified transaction: the paid purchase the shop consumed, a transaction the server
    // never verified, and no transaction at all are not consumed.
    [Fact]
    public void Consume_OnlyOnceAndOnlyVerifiedTransactions()
    {
        string consumed = BuyPaidSmallPack().purchasedProduct.transactionID;

        Assert.False(Answer(SocialSDK.Instance.IAPConsume(EAppStore.GooglePlay, consumed)).Result_Succeded);
        Assert.False(Answer(SocialSDK.Instance.IAPConsume(EAppStore.GooglePlay, "GPA.STANDIN.999999")).Result_Succeded);
        Assert.False(Answer(SocialSDK.Instance.IAPConsume(EAppStore.GooglePlay, null)).Result_Succeded);
    }

    // The SWIM debug overlay. Opening it switches game input off and registers its data, which its
    // once-a-second refresh fills from the SDK; its buttons, pressed as the engine calls its OnGUI each frame:
    // Facebook sign-in, which never signs in; adding the fake Facebook id as a network and checking in with it;
    // sending the local profile; downloading it, which after the countdown replaces the local profile and goes back
    // to the main menu.
    [Fact]
    public void DebugOverlay_ShowsTheSessionAndItsActionsReachTheServer()
    {
        Run(0.1f);
        GameData.Instance.setPlayerName("Ann");
        JoystickHandler joystick = new GameObject("Joystick").AddComponent<JoystickHandler>();
        SWIMDebugOnGUI overlay = new GameObject("SWIMDebug").AddComponent<SWIMDebugOnGUI>();
        Run(1.2f);

        Assert.False(joystick.enabled);
        SWIMDebugInfo info = (SWIMDebugInfo)typeof(SWIMDebugOnGUI).GetField("debugInfo", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Assert.Equal("CheckedIn", info.SWIMConnectionState);
        Assert.Equal(SocialSDK.Instance.AccountID, info.AccountID);
        Assert.NotEqual(0, info.AccountID);
        Assert.Equal("localhost", info.ServerAddress);

        EngineHost.PressGUIButton("Login to real FB");
        Run(0.1f);
        string facebookId = (string)typeof(SWIMDebugOnGUI).GetField("FBUserID", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(overlay);
        Assert.False(FBManager.IsLoggedIn);
        Assert.Equal(Mathf.Abs((long)"Ann".GetHashCode()).ToString("####################"), facebookId);
        int account = SocialSDK.Instance.AccountID;
        EngineHost.PressGUIButton("Add network with above FB ID");
        Run(0.1f);
        EngineHost.PressGUIButton("Checkin with above FB ID");
        Run(0.1f);
        Assert.Equal(account, SocialSDK.Instance.AccountID);
        using (DataArray<SCNetworkData> networks = SocialSDK.Instance.GetNetworks())
        {
            Assert.Equal(1, networks.Length);
            using (SCNetworkData network = networks.GetArrayElementCopy(0)) Assert.Equal(facebookId, network.NetworkId);
        }

        EngineHost.PressGUIButton("Send local profile to SWIM");
        Run(0.1f);
        Assert.Contains(EngineHost.GUILabels, label => label.StartsWith("Send profile successfull"));
        GameData.Instance.addGems(50, "test", false);
        new GameObject("TransitionManager").AddComponent<TransitionManager>();
        EngineHost.PressGUIButton("Download remote profile from SWIM");
        Run(3f);
        Assert.Equal(50, GameData.Instance.getGems());
        Run(1.5f);

        Assert.Equal(0, GameData.Instance.getGems());
        Assert.Equal("Ann", GameData.Instance.getPlayerName());
        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }
}
