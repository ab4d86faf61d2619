/*
 * Runs a purchase popup for one ShopOffer. SetDisplayedOffer points the Purchaser at the store
 * product built from ShopManager's id prefix and the offer suffix, shows the offer's 3D object
 * behind an optional loading indicator, and records the popup as seen. A coroutine, started on
 * enable and after ShopManager finishes initializing, polls the localized price into the buy
 * button text. Purchaser events show and hide the shared fade overlay during a purchase.
 * ButtonBuyClicked registers the offer with ShopManager as the pending purchase, and
 * PurchaseCompleted later grants that registered offer's items and clears the saved special offer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class ShopOfferPopupHandler : MonoBehaviour
{
    /// <summary>
    /// Hidden to close the popup, both by ClosePopup and after a completed purchase.
    /// </summary>
    public GameObject MainObject;
    public Text BuyNowForText;
    public Purchaser ActivePurchaser;

    public RenderedToTextureObjectHandler RenderedToTextureObjectHandler;
    public Shop3DOfferUIHandler Shop3DOfferUIHandler;

    /// <summary>
    /// Optional; when unset, SetDisplayedOffer attaches no completion handler to the 3D loader.
    /// </summary>
    public GameObject LoadingIndicator;

    protected virtual void Start()
    {
        // The price lookup needs ShopManager ready, so initialize runs now or when
        // InitializationCompleted fires.
        if (ShopManager.Instance.IsInitialized())
        {
            initialize();
        }
        else
        {
            ShopManager.Instance.InitializationCompleted += initialize;
        }

        // The fade covers the screen from purchase start until the purchase completes or fails.
        ActivePurchaser.onPurchaseStarted.AddListener(activateFade);
        ActivePurchaser.onPurchaseComplete.AddListener((product) => deactivateFade());
        ActivePurchaser.onPurchaseFailed.AddListener((product, reason) => deactivateFade());
    }

    private void activateFade()
    {
        if (FadeManager.Instance)
        {
            FadeManager.Instance.Fade.SetActive(true);
        }
    }

    private void deactivateFade()
    {
        if (FadeManager.Instance)
        {
            FadeManager.Instance.Fade.SetActive(false);
        }
    }

    private void initialize()
    {
        // Unity refuses StartCoroutine on an inactive object; OnEnable starts the price update
        // when the popup is shown later.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(UpdateSpecialOfferCost());
        }

        // Unsubscribing here makes the handler run only once; removing a handler that was never
        // added does nothing.
        ShopManager.Instance.InitializationCompleted -= initialize;
    }

    private void ShowLoadingIndicator()
    {
        if (LoadingIndicator != null)
        {
            LoadingIndicator.SetActive(true);
        }
    }

    private void OnLoading3DObjectCompleted(GameObject loadedObject)
    {
        // The loaded object receives the current offer only when it carries a
        // Shop3dOfferPrefabsInitializer.
        Shop3dOfferPrefabsInitializer shop3dOfferPrefabsInitializer = loadedObject.GetComponent<Shop3dOfferPrefabsInitializer>();
        if (shop3dOfferPrefabsInitializer != null)
        {
            shop3dOfferPrefabsInitializer.SetOffer(displayedOffer);
        }

        if (LoadingIndicator != null)
        {
            // Unsubscribed under the same LoadingIndicator check used when subscribing, so the
            // handler fires once per SetDisplayedOffer.
            RenderedToTextureObjectHandler.OnOfferObjectAsyncLoadingCompleted -= OnLoading3DObjectCompleted;
            LoadingIndicator.SetActive(false);
        }
    }

    private ShopOffer displayedOffer;
    public void SetDisplayedOffer(ShopOffer shopOffer)
    {
        ShowLoadingIndicator();

        displayedOffer = shopOffer;
        ActivePurchaser.GenerateListOfProducts();
        // The store product id is ShopManager's prefix plus the offer suffix, the same form
        // GetWelcomeOffer matches against.
        ActivePurchaser.ChangeProductID(ShopManager.GetProductIdPrefix() + displayedOffer.TransactionIdSuffix);
        bool isNonConsumalbe = ShopOffersManager.Instance.IsOfferNonConsumable(displayedOffer);
        // A single non-consumable item makes the whole product non-consumable.
        ActivePurchaser.typeOfProduct = isNonConsumalbe ? ProductType.NonConsumable : ProductType.Consumable;

        if (LoadingIndicator != null)
        {
            // Subscribed before ShowOfferObject so that a completion raised during that call is
            // still handled.
            RenderedToTextureObjectHandler.OnOfferObjectAsyncLoadingCompleted += OnLoading3DObjectCompleted;
        }

        RenderedToTextureObjectHandler.ShowOfferObject(displayedOffer.Rendered3DPrefabName);
        Shop3DOfferUIHandler.SetDisplayedOffer(displayedOffer);

        // The offer is recorded as seen and saved as soon as it is displayed, before any purchase.
        GameData.Instance.AddSeenOfferPopup(displayedOffer.TransactionIdSuffix);
        GameData.Instance.savePlayerData();
    }

    public void SetHeaderText(string headerText)
    {
        Shop3DOfferUIHandler.HeaderText.text = headerText;
    }

    protected virtual void OnEnable()
    {
        iTween.ScaleFrom(gameObject, iTween.Hash(
                "easeType", iTween.EaseType.spring,
                "scale", new Vector3(2.5f, 2.5f, 2.5f),
                "time", 0.25f,
                "islocal", true,
                "movetopath", false));

        // Each enable restarts the price polling, because Unity stops an object's coroutines when
        // it is deactivated.
        StartCoroutine(UpdateSpecialOfferCost());
        // While the popup is open, the Android back button closes it.
        AndroidBackButtonManager.Instance.SetAndroidBackButton(ClosePopup);
    }

    System.Collections.IEnumerator UpdateSpecialOfferCost()
    {
        // Get the cost in string format to not lose currency data and info that the cost is not available currently

        string productIdSuffix = displayedOffer.TransactionIdSuffix;
        // The coroutine reads displayedOffer, so SetDisplayedOffer must have run before it starts.
        string offerCost = string.Empty;

        // Try to retrieve the correct price 6 times within 3 seconds
        for (int i = 0; i < 6; ++i)
        {
            offerCost = ShopManager.Instance.GetLocalizedPriceString(productIdSuffix, ActivePurchaser);

            // "0", an empty string or the localized buy label all mean no price yet; after six
            // failed tries 500 ms apart, the button keeps the plain buy label.
            if (offerCost == "0" || offerCost == string.Empty || offerCost == Localizer.text("BUY_BUTTON"))
            {
                // Price not retrieved yet, keep retrieving
                BuyNowForText.text = string.Format(Localizer.text("BUY_BUTTON"));
                yield return CoroutineUtils.Realtime.WaitFor500Ms;
            }
            else
            {
                // Price retrieved. Display it and break the loop
                BuyNowForText.text = string.Format(Localizer.text("BUY_NOW_FOR"), offerCost);
                break;
            }
        }
    }

    /// <summary>
    /// Registers the displayed offer with ShopManager as the pending purchase; PurchaseCompleted
    /// later consumes the items of this registered offer rather than displayedOffer's own list.
    /// </summary>
    public void ButtonBuyClicked()
    {
        ShopManager.Instance.GeneratePotencialPurchaseOffer(displayedOffer.TransactionIdSuffix, ActivePurchaser.ProductID, displayedOffer);
                
        // An empty name is replaced before saving, so the saved pending offer is never left
        // nameless.
        if (string.IsNullOrEmpty(displayedOffer.Name))
        {
            displayedOffer.Name = "CUSTOM_OFFER";
        }

        ShopManager.Instance.SavePotencialPurchaseOffer(displayedOffer.Name, displayedOffer.ShopItems);

        ShopManager.Instance.GeneratePotencialPurchaseOffer(displayedOffer.TransactionIdSuffix, ActivePurchaser.ProductID, displayedOffer);       
    }

    public void ClosePopup()
    {
        // The back button is cleared on every call, but the fade and popup are hidden only while
        // the purchaser reports ready; otherwise the popup stays open.
        AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
        if (ActivePurchaser.IsPurchaserReady)
        {
            FadeManager.Instance.Fade.SetActive(false);
            MainObject.SetActive(false);
        }
    }

    /// <summary>
    /// Present purchase args mean the store result is still available: items are granted, the
    /// special-offer timer restarts, ids are marked seen and the saved special offer is cleared.
    /// Without args, a connection check runs with InformAboutAccountIssue and the purchaser's
    /// BreakBuying as callbacks.
    /// </summary>
    public void PurchaseCompleted()
    {
        string lastDisplayedOfferIdSuffix = displayedOffer.TransactionIdSuffix;

        // Try to consume potential items if the purchase args were not erased yet
        if (ShopManager.Instance.GetPurchaseArgs() != null)
        {
            ShopManager.Instance.ConsumeItems(
                ShopManager.Instance.GetPurchaseArgs().purchasedProduct,
                ShopManager.Instance.GetPotencialPurchaseOffer().Offer.ShopItems);

            // Restarting the timestamp gives the next special offer a full expiry window in
            // discardOldSpecialOffer.
            GameData.Instance.SpecialOfferTimestamp = Utils.getSystemTimestamp();
            if (!string.IsNullOrEmpty(displayedOffer.AchievementOfferId))
            {
                GameData.Instance.AddSeenSpecialOfferId(displayedOffer.AchievementOfferId);
            }

            GameData.Instance.AddSeenSpecialOfferId(lastDisplayedOfferIdSuffix);

            // Emptying the saved special offer makes the next GenerateSpecialOffer draw a new one.
            ShopOffersManager.Instance.RemovePurhcasedDisplayedOffer();
            MainObject.SetActive(false);
        }
        else
        {
            // Purchase is complete, but valid save was not loaded, check network connection

            StartCoroutine(InternetConnectionManager.Instance.checkConnection(
                InformAboutAccountIssue, ActivePurchaser.BreakBuying));
        }
        
        // Runs on both branches.
        GameData.Instance.setAndroidBackButtonAction(null);
    }

    private void InformAboutAccountIssue()
    {
        ShopManager.Instance.ShowPopupShopIsNotInitialized();
    }
}
