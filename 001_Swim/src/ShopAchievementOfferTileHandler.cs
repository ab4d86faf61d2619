/*
 * Drives a shop tile that advertises one timed achievement offer. Show and Hide slide the tile in
 * or out of the scrolling shop row by shifting neighbouring elements and resizing the scroll
 * content. The isHidden flag makes sure that shift happens only once per change of state.
 * UpdateDisplayedOffer builds the offer, points the purchaser at its product, and starts the price
 * lookup and any 3D preview load. While the tile is shown, Update counts the offer down, and on
 * expiry or a matching purchase the offer is marked seen, the tile is hidden and player data is
 * saved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Purchasing;


public class ShopAchievementOfferTileHandler : MonoBehaviour
{
    public Text HeaderText;
    public Text TimeLeftText;
    public RectTransform ScrollContent;
    public List<RectTransform> ElementsToMove;
    public NotificationCounter NotificationCounter;
    public RenderedToTextureObjectHandler RenderedToTextureObjectHandler;
    public Shop3DOfferUIHandler Shop3DOfferUIHandler;
    public Text BuyNowForText;
    /// <summary>
    /// Offer lifetime in seconds; Start overwrites it with the remote AchievementOffers value,
    /// using this as the fallback.
    /// </summary>
    public long AchievementOfferDuration = 86400L;
    public Transform ParentForActiveState;
    public Transform ParentForInactiveState;
    public GameObject LoadingIndicator;

    [SerializeField]
    private Purchaser activePurchaser;
    private ShopOffer displayedOffer;
    /// <summary>
    /// Starts false, so the tile counts as shown until the first Hide shifts the row left.
    /// </summary>
    private bool isHidden;
    /// <summary>
    /// Set when a price lookup was requested while the object was inactive, where a coroutine
    /// cannot start; Update launches it once the tile is active.
    /// </summary>
    private bool updateCoroutineWasNotStarted = false;

    /// <summary>
    /// Coming from the hidden state, it reparents the tile, pushes each element of ElementsToMove
    /// right by one tile width and widens the scroll content by the same amount. The offer is
    /// refreshed even when the tile is already shown.
    /// </summary>
    public void Show(string offerName)
    {
        if (isHidden)
        {
            float tileWidth = getTileWidth();
            transform.SetParent(ParentForActiveState, false);
            for (int i = 0; i < ElementsToMove.Count; i++)
            {
                RectTransform element = ElementsToMove[i];
                element.localPosition += new Vector3(tileWidth, 0);
            }

            ScrollContent.sizeDelta += new Vector2(tileWidth, 0);
            NotificationCounter.RefreshNotificationOffsets();
            isHidden = false;
        }

        UpdateDisplayedOffer(offerName);
    }

    /// <summary>
    /// Exact reverse of the Show shift, so alternating calls restore the original layout; repeated
    /// Hide calls do nothing.
    /// </summary>
    public void Hide()
    {
        if (!isHidden)
        {
            float tileWidth = getTileWidth();
            transform.SetParent(ParentForInactiveState, false);
            for (int i = 0; i < ElementsToMove.Count; i++)
            {
                RectTransform element = ElementsToMove[i];
                element.localPosition -= new Vector3(tileWidth, 0);
            }

            ScrollContent.sizeDelta -= new Vector2(tileWidth, 0);
            NotificationCounter.RefreshNotificationOffsets();
            isHidden = true;
        }
    }

    /// <summary>
    /// Tile width plus a fixed 50 gap, e.g. a 300 wide rect gives a shift of 350.
    /// </summary>
    private float getTileWidth()
    {
        float additionalTileOffset = 50f;
        float tileWidth = GetComponent<RectTransform>().rect.width + additionalTileOffset;
        return tileWidth;
    }

    /// <summary>
    /// Subtracts the time elapsed since the stored offer timestamp from the duration; zero or below
    /// means the offer has run out.
    /// </summary>
    private long getOfferSecondsRemaining()
    {
        long time = Utils.getSystemTimestamp() - GameData.Instance.AchievementOfferTimestamp;
        long millisecondsLeft = AchievementOfferDuration - time;
        return millisecondsLeft;
    }

    protected virtual void Start()
    {
        // The fade covers the screen while a purchase runs and is removed on either completion or
        // failure.
        activePurchaser.onPurchaseStarted.AddListener(activateFade);
        activePurchaser.onPurchaseComplete.AddListener(delegate (Product product) { deactivateFade(); });
        activePurchaser.onPurchaseFailed.AddListener(delegate (Product product, PurchaseFailureReason reason) { deactivateFade(); });

        AchievementOfferDuration = SWRVE.GetResourceAttribute("AchievementOffers", "AchievementOfferDurationSeconds", AchievementOfferDuration);
	}

    private void ShowLoadingIndicator()
    {
        if (LoadingIndicator != null)
        {
            LoadingIndicator.SetActive(true);
        }
    }

    /// <summary>
    /// Passes the offer to the loaded preview. Unsubscribing uses the same LoadingIndicator check
    /// as the subscription in UpdateDisplayedOffer, so the handler is added and removed in pairs.
    /// </summary>
    private void OnLoading3DObjectCompleted(GameObject loadedObject)
    {
        Shop3dOfferPrefabsInitializer offerSetter = loadedObject.GetComponent<Shop3dOfferPrefabsInitializer>();
        if (offerSetter != null)
        {
            offerSetter.SetOffer(displayedOffer);
        }

        if (LoadingIndicator != null)
        {
            RenderedToTextureObjectHandler.OnOfferObjectAsyncLoadingCompleted -= OnLoading3DObjectCompleted;
            LoadingIndicator.SetActive(false);
        }
    }

    private void activateFade()
    {
        FadeManager.Instance.Fade.SetActive(true);
    }
    
    private void deactivateFade()
    {
        FadeManager.Instance.Fade.SetActive(false);
    }

    public void Update()
    {
        if (isHidden == false)
        {
            // Runs the price lookup deferred by UpdateDisplayedOffer, now that Update proves the
            // object is active.
            if (updateCoroutineWasNotStarted)
            {
                StartCoroutine(updateOfferCost());
                updateCoroutineWasNotStarted = false;
            }

            long millisecondsLeft = getOfferSecondsRemaining();
            if (millisecondsLeft > 0)
            {
                TimeLeftText.text = string.Format(Localizer.text("ENDS_IN"), Utils.timeInSecondsToHMS(millisecondsLeft, false));
            }
            else
            {
                // Expiry: reset the timestamp, record the offer as seen so the enabler won't show
                // it again, clear it, hide the tile and persist.
                GameData.Instance.AchievementOfferTimestamp = 0;
                GameData.Instance.AddSeenSpecialOfferId(GameData.Instance.CurrentlyDisplayedAchievementOffer);
                GameData.Instance.CurrentlyDisplayedAchievementOffer = string.Empty;
                gameObject.SetActive(false);
                Hide();
                GameData.Instance.savePlayerData();
            }
        }
    }

    private IEnumerator updateOfferCost()
    {
        if (displayedOffer == null)
        {
            yield break;
        }

        // Polls the localized price up to six times, 500 ms of real time apart, so about three
        // seconds. Placeholder results keep the plain buy label, and the first real price ends the
        // loop.
        for (int i = 0; i < 6; i++)
        {
            string offerCost = ShopManager.Instance.GetLocalizedPriceString(displayedOffer.TransactionIdSuffix, activePurchaser);
            if ((offerCost == "0") || (offerCost == string.Empty) || (offerCost == Localizer.text("BUY_BUTTON")))
            {
                BuyNowForText.text = string.Format(Localizer.text("BUY_BUTTON"));
                yield return CoroutineUtils.Realtime.WaitFor500Ms;
            }
            else
            {
                BuyNowForText.text = string.Format(Localizer.text("BUY_NOW_FOR"), offerCost);
                break;
            }
        }
    }

    public void UpdateDisplayedOffer(string offerName)
    {
        ShowLoadingIndicator();

        ShopOffer offer = ShopOffersManager.Instance.GenerateAchievementOffer(offerName);
        displayedOffer = offer;

        updateCoroutineWasNotStarted = false;
        // Coroutines cannot run on an inactive object, so the lookup is flagged for Update
        // instead.
        if ((gameObject.activeSelf == false) || (gameObject.activeInHierarchy == false))
        {
            updateCoroutineWasNotStarted = true;
        }
        else
        {
            StartCoroutine(updateOfferCost());
        }

        // Rebuilds the purchaser's product list before switching it to this offer's product ID,
        // which is the store prefix plus the offer's suffix.
        activePurchaser.GenerateListOfProducts();
        activePurchaser.ChangeProductID(ShopManager.GetProductIdPrefix() + displayedOffer.TransactionIdSuffix);
        bool isNonConsumable = ShopOffersManager.Instance.IsOfferNonConsumable(displayedOffer);
        activePurchaser.typeOfProduct = isNonConsumable ? ProductType.NonConsumable : ProductType.Consumable;

        // No prefab name means no 3D preview, so nothing is loading and the indicator is hidden.
        bool hasValid3DObject = !string.IsNullOrEmpty(displayedOffer.Rendered3DPrefabName);
        if (hasValid3DObject)
        {
            if (LoadingIndicator != null)
            {
                RenderedToTextureObjectHandler.OnOfferObjectAsyncLoadingCompleted += OnLoading3DObjectCompleted;
            }
            RenderedToTextureObjectHandler.ShowOfferObject(displayedOffer.Rendered3DPrefabName);
        }
        else if (LoadingIndicator != null)
        {
            LoadingIndicator.SetActive(false);
        }

        Shop3DOfferUIHandler.SetDisplayedOffer(displayedOffer);
        HeaderText.text = displayedOffer.Name;
    }

    public void AchievementOfferPurchaseCompleted()
    {
        // Treats the purchase as this offer's only when the purchased product ID matches the
        // pending offer recorded by ButtonBuyClicked. Otherwise the connection check gets the
        // account popup and BreakBuying as callbacks.
        if (ShopManager.Instance.GetPurchaseArgs() != null && ShopManager.Instance.GetPurchaseArgs().purchasedProduct.definition.id == ShopManager.Instance.GetPotencialPurchaseOffer().Id)
        {
            ShopManager.Instance.ConsumeItems(ShopManager.Instance.GetPurchaseArgs().purchasedProduct, ShopManager.Instance.GetPotencialPurchaseOffer().Offer.ShopItems);
            GameData.Instance.AddSeenSpecialOfferId(GameData.Instance.CurrentlyDisplayedAchievementOffer);
            GameData.Instance.CurrentlyDisplayedAchievementOffer = string.Empty;
            gameObject.SetActive(false);
            Hide();
            GameData.Instance.savePlayerData();
        }
        else
        {
            StartCoroutine(InternetConnectionManager.Instance.checkConnection(InformAboutAccountIssue, activePurchaser.BreakBuying));
        }

        GameData.Instance.setAndroidBackButtonAction(null);
    }

    private void InformAboutAccountIssue()
    {
        ShopManager.Instance.ShowPopupShopIsNotInitialized();
    }

    public void ButtonBuyClicked()
    {
        ShopManager.Instance.IsPurchase = true;
        // Records the pending purchase that AchievementOfferPurchaseCompleted later checks against
        // the purchased product.
        ShopManager.Instance.GeneratePotencialPurchaseOffer(displayedOffer.TransactionIdSuffix, activePurchaser.ProductID, displayedOffer);
    }
}
