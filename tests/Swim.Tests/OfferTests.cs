using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// The shop's limited-time offers, the welcome offer popups and the achievement offer tile, as the start
// holds them in the main menu (OffersMenu) with the offers list its first scene loads; the save in a temp folder.
public class OfferTests : GameDataTest
{
    static long Now { get { return Utils.getSystemTimestamp(); } }
    static string Product(string suffix) { return ShopManager.GetProductIdPrefix() + suffix; }

    // A returning player's save, changed by edit before the game loads it.
    static void Save(Action<GameData, PlayerData> edit)
    {
        GameData data = new GameObject("GameCore").AddComponent<GameData>();
        edit(data, (PlayerData)typeof(GameData).GetField("_data", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(data));
        data.savePlayerData();
        EngineHost.Reset();
    }

    // The start: the first scene, then the main menu, as Program.Run loads them.
    static void OpenMenu()
    {
        StandInStoreForTests.Reset();
        TestScene.OpenMainMenu();
    }

    // The record as saved.
    PlayerData Saved()
    {
        string[] files = System.IO.Directory.GetFiles(SaveFolder, "playerdata.json", System.IO.SearchOption.AllDirectories);
        return JsonUtility.FromJson<PlayerData>(System.IO.File.ReadAllText(files[0]));
    }

    static void OpenShop()
    {
        GameObject.Find("ShopButton").GetComponent<Button>().onClick.Invoke();
        TestScene.Run(0.1f);
    }

    static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    static WelcomeOfferPopupHandler Welcome(WelcomeOfferType type)
    {
        return Array.Find(UnityEngine.Object.FindObjectsOfType<WelcomeOfferPopupHandler>(), p => p.TypeOfWelcomeOffer == type);
    }

    // A new player's special offer tile shows the first welcome offer, and a tap opens it in the offer popup
    // (its product, header, the popup marked seen). A day later the offer has expired: it is marked seen, the period
    // restarts where the day ended and the tile shows the next offer of the chain (ext_off_11), whose buy button buys
    // its own product.
    [Fact]
    public void SpecialOffer_ChosenShownAndExpired()
    {
        OpenMenu();
        OpenShop();
        ShopSpecialOfferTileHandler tile = Find<ShopSpecialOfferTileHandler>();
        ShopOfferPopupHandler popup = tile.OfferPopup;
        Assert.Equal("WELCOME_OFFER", tile.HeaderText.text);

        tile.GetComponent<Button>().onClick.Invoke();
        TestScene.Run(0.1f);
        Assert.True(popup.MainObject.activeSelf);
        Assert.Equal(Product("wel_off_1"), popup.ActivePurchaser.ProductID);
        Assert.Equal("WELCOME_OFFER", popup.Shop3DOfferUIHandler.HeaderText.text);

        long dayEnded = Now - 3600;
        GameData.Instance.SpecialOfferTimestamp = dayEnded - 86400;
        TestScene.Run(0.1f);
        Assert.Contains("wel_off_1", GameData.Instance.GetSeenSpecialOfferIds());
        Assert.InRange(GameData.Instance.SpecialOfferTimestamp, dayEnded - 1, dayEnded + 1);
        Assert.Equal("SPECIAL_OFFER", tile.HeaderText.text);
        tile.GetComponent<Button>().onClick.Invoke();
        Assert.Equal("SPECIAL_OFFER", popup.Shop3DOfferUIHandler.HeaderText.text);
        TestScene.Run(0.6f);
        StandInStoreForTests.PayNextPurchase(Product("ext_off_11"));
        popup.ActivePurchaser.GetComponent<Button>().onClick.Invoke();
        TestScene.Run(0.1f);
        Assert.Contains("ext_off_11", GameData.Instance.GetVerifiedPurchasesIds());
    }

    // A new player sees the first welcome popup: its coins pack, the store's price on the buy button; its day
    // starts at the first showing. Closing it records that it was seen; once its day is over the popup hides.
    [Fact]
    public void WelcomeOffer_ShowsCountsDownAndCloses()
    {
        OpenMenu();
        StandInStoreForTests.SetPrice(Product("wel_off_1"), 1.99m, "USD");
        WelcomeOfferPopupHandler popup = Welcome(WelcomeOfferType.WelcomeOffer1);
        TestScene.Run(0.6f);
        Assert.True(popup.MainObject.activeSelf);
        Assert.Equal("9000", popup.CoinsAmountText.text);
        Assert.Equal("BUY_NOW_FOR", popup.BuyNowForText.text);
        Assert.Equal(Product("wel_off_1"), popup.ActivePurchaser.ProductID);
        Assert.InRange(GameData.Instance.SpecialOfferTimestamp, Now - 2, Now);

        GameData.Instance.SpecialOfferTimestamp = Now - 86399;
        TestScene.Run(0.1f);
        Assert.True(popup.MainObject.activeSelf);
        GameData.Instance.SpecialOfferTimestamp = Now - 86400;
        TestScene.Run(0.1f);
        Assert.False(popup.MainObject.activeSelf);

        WelcomeOfferPopupHandler third = Welcome(WelcomeOfferType.WelcomeOffer3);
        Array.Find(third.MainObject.GetComponentsInChildren<Button>(), b => b.name == "CloseButton").onClick.Invoke();
        Assert.False(third.MainObject.activeSelf);
        Assert.True(GameData.Instance.SawWelcomeOfferPopup3);
        Assert.False(GameData.Instance.SawWelcomeOfferPopup1);
    }

    // Expired: the first welcome offer's day is over and it is marked seen (the special slot has moved on), but
    // the player never closed its popup: the popup is not opened again; the second welcome offer, still running, is.
    [Fact]
    public void WelcomeOffer_ExpiredIsNotOfferedAgain()
    {
        Save((data, saved) => data.AddSeenSpecialOfferId("wel_off_1"));
        OpenMenu();
        TestScene.Run(0.1f);
        Assert.False(Welcome(WelcomeOfferType.WelcomeOffer1).MainObject.activeSelf);
        Assert.True(Welcome(WelcomeOfferType.WelcomeOffer3).MainObject.activeSelf);
    }

    // An achievement offer registered by a top-3 tournament finish shows its tile in the shop (the offer's
    // header, product and price, and no loading indicator, as it has no 3D preview); when its duration is over it
    // is marked seen, cleared and saved, and the tile leaves the row, moving the other tiles left by its width and
    // the gap.
    [Fact]
    public void AchievementOffer_TileShownThenExpires()
    {
        Save((data, saved) => data.RegisterAchievementForOffer("AchievementOfferEventTop3"));
        OpenMenu();
        StandInStoreForTests.SetPrice(Product("spe_off_s"), 2.99m, "USD");
        OpenShop();
        ShopAchievementOfferTileHandler tile = Find<ShopAchievementOfferTileHandler>();
        TestScene.Run(0.6f);
        Assert.Same(tile.ParentForActiveState, tile.transform.parent);
        Assert.Equal("SPECIAL_OFFER", tile.HeaderText.text);
        Assert.Equal(Product("spe_off_s"), tile.BuyNowForText.GetComponentInParent<Purchaser>().ProductID);
        Assert.Equal("BUY_NOW_FOR", tile.BuyNowForText.text);
        Assert.False(tile.LoadingIndicator.activeSelf);
        float specialX = tile.ElementsToMove[0].localPosition.x;

        GameData.Instance.AchievementOfferTimestamp = Now - 86400;
        TestScene.Run(0.1f);
        Assert.Same(tile.ParentForInactiveState, tile.transform.parent);
        Assert.Equal(specialX - 350, tile.ElementsToMove[0].localPosition.x);
        Assert.Contains("AchievementOfferEventTop3", GameData.Instance.GetSeenSpecialOfferIds());
        Assert.Equal(string.Empty, GameData.Instance.CurrentlyDisplayedAchievementOffer);
        Assert.Equal(0, Saved().achievementOfferTimestamp);
    }

    // An offer given to the tile while its row is hidden (the tile active, its parent not) gets its
    // price once the row shows; the tile used to start the price lookup while inactive, which fails, and the buy
    // button kept the plain label.
    [Fact]
    public void AchievementOffer_ShownWhileRowHidden_GetsItsPriceWhenShown()
    {
        Save((data, saved) => data.RegisterAchievementForOffer("AchievementOfferEventTop3"));
        OpenMenu();
        OpenShop();
        ShopAchievementOfferTileHandler tile = Find<ShopAchievementOfferTileHandler>();
        TestScene.Run(3.5f);
        Assert.Equal("BUY_BUTTON", tile.BuyNowForText.text);
        StandInStoreForTests.SetPrice(Product("spe_off_s"), 2.99m, "USD");
        GameObject row = tile.ScrollContent.gameObject;
        row.SetActive(false);

        tile.Show("AchievementOfferEventTop3");
        row.SetActive(true);
        TestScene.Run(0.1f);
        Assert.Equal("BUY_NOW_FOR", tile.BuyNowForText.text);
    }

    // Bought: the test pays the special offer bought from its popup: its items are granted (9000 coins, 10
    // grenade cards) and saved, it is marked seen and bought, its period restarts, the popup closes and the tile shows
    // the next offer.
    [Fact]
    public void SpecialOffer_BoughtGrantsItsItemsAndShowsTheNext()
    {
        OpenMenu();
        OpenShop();
        ShopSpecialOfferTileHandler tile = Find<ShopSpecialOfferTileHandler>();
        tile.GetComponent<Button>().onClick.Invoke();
        TestScene.Run(0.6f);
        GameData.Instance.SpecialOfferTimestamp = Now - 3600;
        StandInStoreForTests.PayNextPurchase(Product("wel_off_1"));
        tile.OfferPopup.ActivePurchaser.GetComponent<Button>().onClick.Invoke();
        TestScene.Run(0.1f);

        Assert.Equal(9000, GameData.Instance.getCoins());
        Assert.Equal(10, GameData.Instance.getTokenCount("GEAR_GRENADE"));
        Assert.Equal(9000, Saved().coins);
        Assert.Contains("wel_off_1", GameData.Instance.GetVerifiedPurchasesIds());
        Assert.Contains("wel_off_1", GameData.Instance.GetSeenSpecialOfferIds());
        Assert.InRange(GameData.Instance.SpecialOfferTimestamp, Now - 2, Now);
        Assert.False(tile.OfferPopup.MainObject.activeSelf);
        Assert.Equal("SPECIAL_OFFER", tile.HeaderText.text);
    }

    // Bought: the test pays the second welcome offer (wel_off_3) bought from its popup: the welcome offer of that
    // product is granted (9000 coins, 25 air strike cards), it is marked seen, the popup closes and the custom offer
    // tile moves on to the next offer of its chain (cards_off_2).
    [Fact]
    public void WelcomeOffer_BoughtGrantsThatOffersItems()
    {
        OpenMenu();
        OpenShop();
        WelcomeOfferPopupHandler popup = Welcome(WelcomeOfferType.WelcomeOffer3);
        TestScene.Run(0.6f);
        StandInStoreForTests.PayNextPurchase(Product("wel_off_3"));
        popup.ActivePurchaser.GetComponent<Button>().onClick.Invoke();
        TestScene.Run(0.1f);

        Assert.Equal(9000, GameData.Instance.getCoins());
        Assert.Equal(25, GameData.Instance.getTokenCount("GEAR_AIR_STRIKE"));
        Assert.Equal(0, GameData.Instance.getTokenCount("GEAR_GRENADE"));
        Assert.Contains("wel_off_3", GameData.Instance.GetSeenSpecialOfferIds());
        Assert.False(popup.MainObject.activeSelf);
        Find<ShopCustomOfferTileHandler>().GetComponent<Button>().onClick.Invoke();
        Assert.Equal(Product("cards_off_2"), popup.CustomOfferTile.OfferPopup.ActivePurchaser.ProductID);
    }

    // Bought: the test pays the achievement offer bought on its tile: its three coin packs are granted once, it
    // is marked seen and cleared, and the tile leaves the row.
    [Fact]
    public void AchievementOffer_BoughtGrantsItsItemsAndLeaves()
    {
        Save((data, saved) => data.RegisterAchievementForOffer("AchievementOfferEventTop3"));
        OpenMenu();
        OpenShop();
        ShopAchievementOfferTileHandler tile = Find<ShopAchievementOfferTileHandler>();
        TestScene.Run(0.6f);
        StandInStoreForTests.PayNextPurchase(Product("spe_off_s"));
        tile.BuyNowForText.GetComponentInParent<Button>().onClick.Invoke();
        TestScene.Run(0.1f);

        Assert.Equal(27000, GameData.Instance.getCoins());
        Assert.Contains("AchievementOfferEventTop3", GameData.Instance.GetSeenSpecialOfferIds());
        Assert.Equal(string.Empty, Saved().currentlyDisplayedAchievementOffer);
        Assert.Same(tile.ParentForInactiveState, tile.transform.parent);
    }

    // The fixed offers come first while neither seen nor bought, a restored purchase counting as bought: with the
    // first welcome offer restored and ext_off_11 seen, the special slot shows cards_off_01. Past the custom slot's
    // fixed offers the custom offer is a cards bundle of three of the player's skills, kept for the next showing; its
    // popup opens with a blank placeholder for its 3D preview.
    [Fact]
    public void FixedOffersFirst_RestoredCountsAsBought_ThenCustomOfferFromCards()
    {
        Save((data, saved) =>
        {
            saved.restoredPurchasesIds.Add("wel_off_1");
            foreach (string seen in new[] { "ext_off_11", "wel_off_3", "cards_off_2", "cards_off_3" }) data.AddSeenSpecialOfferId(seen);
        });
        OpenMenu();
        OpenShop();
        Find<ShopSpecialOfferTileHandler>().GetComponent<Button>().onClick.Invoke();
        ShopOfferPopupHandler popup = Find<ShopSpecialOfferTileHandler>().OfferPopup;
        Assert.Equal(Product("cards_off_01"), popup.ActivePurchaser.ProductID);

        ShopCustomOfferTileHandler custom = Find<ShopCustomOfferTileHandler>();
        Assert.StartsWith("CARDS_BUNDLE_", custom.HeaderText.text);
        string[] cards = GameData.Instance.SavedCardsBundleOfferCards.ToArray();
        Assert.Equal(3, cards.Length);
        string shown = custom.HeaderText.text;
        custom.ChangeDisplayedOffer();
        Assert.Equal(shown, custom.HeaderText.text);
        Assert.Equal(cards, GameData.Instance.SavedCardsBundleOfferCards);
        custom.GetComponent<Button>().onClick.Invoke();
        TestScene.Run(0.1f);
        Assert.True(custom.OfferPopup.MainObject.activeSelf);
        Assert.False(custom.OfferPopup.LoadingIndicator.activeSelf);
    }
}
