using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// The base's building-upgrade offer, played through the start's first scene and base scene.
public class BaseOfferTests : GameDataTest
{
    // A player whose Coin Mint stands complete at level 2 enters the base: 3 s after the first check
    // the popup shows the offer (its model, header and price); pressing buy with the billing
    // stand-in answers unpaid: nothing is granted nor bought, the popup stays open and buy works again.
    [Fact]
    public void UpgradeOffer_ShownAndAnUnpaidBuyGrantsNothing()
    {
        GameData save = new GameObject("GameCore").AddComponent<GameData>();
        save.GetBaseBuilderData().TutorialSeen = true;
        save.GetBaseBuilderData().Slots.Add(new BaseBuilderSlotData
        {
            Id = 3, Tier = 1, BuildingType = BaseBuildingType.BUILDING_STANDARD_C, Level = 2, State = BaseSlotState.STATE_COMPLETE
        });
        save.savePlayerData();
        EngineHost.Reset();
        StandInStoreForTests.Reset();

        // The first scene, with the offers list it loads (Config/Shop/ShopOffersManager): the base's offer at 7.
        EngineHost.RethrowExceptions = false;
        Program.CreateFirstScene();
        EngineHost.Step(0f);
        EngineHost.RethrowExceptions = true;
        string productId = ShopManager.GetProductIdPrefix() + "ext_off_5";
        StandInStoreForTests.SetPrice(productId, 4.99m, "USD");

        BaseScene.Create();
        BaseController controller = Object.FindObjectOfType<BaseController>();
        ShopOfferPopupHandler popup = controller.OfferPopup;
        TestScene.Run(3.9f);
        Assert.False(popup.MainObject.activeSelf);
        TestScene.Run(0.2f);

        Assert.True(popup.MainObject.activeSelf);
        Assert.True(GameData.Instance.SawBaseBuildingUpgradeOffer1);
        Assert.Equal(productId, popup.ActivePurchaser.ProductID);
        Assert.Equal("BASE_UPGRADE_OFFER", popup.Shop3DOfferUIHandler.HeaderText.text);
        Assert.Equal("4.99 USD", ShopManager.Instance.GetLocalizedPriceString("ext_off_5", popup.ActivePurchaser));
        Assert.Equal("BUY_NOW_FOR", popup.BuyNowForText.text);

        // The model loads in the background; the purchaser registers with the shop half a second
        // after it is shown.
        TestScene.Run(0.6f);
        Assert.Equal("3dBaseUpgradeOffer(Clone)", popup.RenderedToTextureObjectHandler.transform.GetChild(0).name);
        Assert.False(popup.LoadingIndicator.activeSelf);
        int gems = GameData.Instance.getGems(), coins = GameData.Instance.getCoins(), crystalsBefore = GameData.Instance.getCrystals();
        PurchaseFailureReason? failure = null;
        popup.ActivePurchaser.onPurchaseFailed.AddListener((product, reason) => failure = reason);
        popup.ActivePurchaser.GetComponent<Button>().onClick.Invoke();
        TestScene.Run(0.1f);

        Assert.Equal(PurchaseFailureReason.PaymentDeclined, failure);
        Assert.Equal(productId, ShopManager.Instance.GetPotencialPurchaseOffer().Id);
        Assert.Null(ShopManager.Instance.GetProduct(productId).receipt);
        Assert.Equal(new[] { gems, coins, crystalsBefore }, new[] { GameData.Instance.getGems(), GameData.Instance.getCoins(), GameData.Instance.getCrystals() });
        Assert.DoesNotContain("ext_off_5", GameData.Instance.GetVerifiedPurchasesIds());
        Assert.True(popup.ActivePurchaser.IsPurchaserReady);
        Assert.False(FadeManager.Instance.Fade.activeSelf);
        Assert.True(popup.MainObject.activeSelf);
    }
}
