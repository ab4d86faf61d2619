// The main menu's shop offers as the start plays them. In Unity the main menu scene holds these objects and sets
// their fields; this class creates them and sets the fields the offers' code reads.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static SceneParts;

public static class OffersMenu
{
    /// <summary>
    /// The shop panel's offer tiles in their scrolled row: the special offer and the custom ("Galactic") offer, each
    /// opening the offer popup, and the achievement offer tile with its own buy button, shown by its enabler while
    /// an achievement offer runs; the shop's notification badges; and the two welcome offer popups (wel_off_1 and
    /// wel_off_3), open while the player has not closed them and their offer is the one the shop runs in its slot.
    /// </summary>
    public static void Create()
    {
        // In the shop panel (ShopMenu), closed until the menu's shop button opens it.
        GameObject shop = ShopManager.Instance.ShopPanel;
        RectTransform content = UI<RectTransform>("OffersContent", Child("OffersScrollView", shop));
        content.sizeDelta = new Vector2(1050, 400);
        GameObject hiddenTiles = Child("HiddenOfferTiles", shop);
        hiddenTiles.SetActive(false);
        ShopOfferPopupHandler popup = BaseScene.CreateOfferPopup(shop);

        ShopSpecialOfferTileHandler special = UI<ShopSpecialOfferTileHandler>("SpecialOfferTile", content.gameObject);
        special.HeaderText = UI<Text>("Header", special.gameObject);
        special.TimeLeftText = UI<Text>("TimeLeft", special.gameObject);
        special.OfferPopup = popup;
        special.gameObject.AddComponent<Button>().onClick.AddListener(special.TileClicked);

        ShopCustomOfferTileHandler custom = UI<ShopCustomOfferTileHandler>("CustomOfferTile", content.gameObject);
        custom.HeaderText = UI<Text>("Header", custom.gameObject);
        custom.TimeLeftText = UI<Text>("TimeLeft", custom.gameObject);
        custom.OfferPopup = popup;
        custom.gameObject.AddComponent<Button>().onClick.AddListener(custom.TileClicked);

        // The achievement tile stands first in the row; hiding it moves the other tiles left by its width.
        ShopAchievementOfferTileHandler achievement = UI<ShopAchievementOfferTileHandler>("AchievementOfferTile", content.gameObject);
        ((RectTransform)achievement.transform).sizeDelta = new Vector2(300, 400);
        ((RectTransform)special.transform).localPosition = new Vector3(350, 0);
        ((RectTransform)custom.transform).localPosition = new Vector3(700, 0);
        achievement.HeaderText = UI<Text>("Header", achievement.gameObject);
        achievement.TimeLeftText = UI<Text>("TimeLeft", achievement.gameObject);
        achievement.ScrollContent = content;
        achievement.ElementsToMove = new List<RectTransform> { (RectTransform)special.transform, (RectTransform)custom.transform };
        achievement.NotificationCounter = content.gameObject.AddComponent<NotificationCounter>();
        achievement.RenderedToTextureObjectHandler = new GameObject("AchievementOfferRenderRig").AddComponent<RenderedToTextureObjectHandler>();
        achievement.Shop3DOfferUIHandler = Child("OfferTexts", achievement.gameObject).AddComponent<Shop3DOfferUIHandler>();
        achievement.Shop3DOfferUIHandler.HeaderText = UI<Text>("Title", achievement.Shop3DOfferUIHandler.gameObject);
        achievement.ParentForActiveState = content;
        achievement.ParentForInactiveState = hiddenTiles.transform;
        achievement.LoadingIndicator = Child("LoadingIndicator", achievement.gameObject);
        Button buy = UI<Button>("BuyButton", achievement.gameObject);
        achievement.BuyNowForText = UI<Text>("Text", buy.gameObject);
        Purchaser purchaser = buy.gameObject.AddComponent<Purchaser>();
        typeof(ShopAchievementOfferTileHandler).GetField("activePurchaser", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(achievement, purchaser);
        buy.onClick.AddListener(achievement.ButtonBuyClicked);
        buy.onClick.AddListener(purchaser.BuyProduct);
        purchaser.onPurchaseComplete.AddListener(product => achievement.AchievementOfferPurchaseCompleted());
        // Each time the shop opens, the tile shows the running achievement offer or leaves the row.
        content.parent.gameObject.AddComponent<ShopAchievementTileEnabler>().ShopAchievementTile = achievement;

        CreateWelcomeOfferPopup(WelcomeOfferType.WelcomeOffer1, Purchaser.ProductList.WEL_OFF_1, !GameData.Instance.SawWelcomeOfferPopup1 && ShopOffersManager.Instance.GenerateSpecialOffer().ProductSuffix == suffix.wel_off_1, special, null);
        CreateWelcomeOfferPopup(WelcomeOfferType.WelcomeOffer3, Purchaser.ProductList.WEL_OFF_3, !GameData.Instance.SawWelcomeOfferPopup3 && ShopOffersManager.Instance.GenerateCustomOffer().ProductSuffix == suffix.wel_off_3, null, custom);
    }

    // A welcome offer popup: its handler counts the offer's day down and hides the popup (MainObject) when it ends;
    // the popup shows the coins pack, the time left and the buy button of the offer's product.
    static void CreateWelcomeOfferPopup(WelcomeOfferType type, Purchaser.ProductList product, bool open, ShopSpecialOfferTileHandler specialTile, ShopCustomOfferTileHandler customTile)
    {
        GameObject holder = new GameObject("WelcomeOffer" + (int)type);
        holder.SetActive(false);
        holder.AddComponent<RectTransform>();
        WelcomeOfferPopupHandler popup = holder.AddComponent<WelcomeOfferPopupHandler>();
        popup.TypeOfWelcomeOffer = type;
        popup.CoinsPackItem = Resources.Load<ShopItem>("Config/ShopItems/CoinsL");
        popup.MainObject = Child("Popup", holder);
        popup.MainObject.SetActive(open);
        popup.CoinsAmountText = UI<Text>("CoinsAmount", popup.MainObject);
        popup.TimeRemainingText = UI<Text>("TimeRemaining", popup.MainObject);
        Button buy = UI<Button>("BuyButton", popup.MainObject);
        popup.BuyNowForText = UI<Text>("Text", buy.gameObject);
        popup.ActivePurchaser = buy.gameObject.AddComponent<Purchaser>();
        popup.ActivePurchaser.Package = product;
        buy.onClick.AddListener(popup.ButtonBuyClicked);
        buy.onClick.AddListener(popup.ActivePurchaser.BuyProduct);
        popup.ActivePurchaser.onPurchaseComplete.AddListener(bought => popup.PurchaseCompleted());
        UI<Button>("CloseButton", popup.MainObject).onClick.AddListener(popup.ClosePopup);
        popup.SpecialOfferTile = specialTile;
        popup.CustomOfferTile = customTile;
        holder.SetActive(true);
    }
}
