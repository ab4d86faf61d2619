/*
 * A shop-button component that maps its chosen package to a store product id, shows that product's
 * localized price, and starts purchases or restores through the ShopManager singleton. Awake
 * builds the package-to-id map once. OnEnable registers the button with ShopManager after a short
 * delay and refreshes the price, and OnDisable unregisters it. A purchase goes from BuyProduct
 * through a connection check into either ContinueByuing and BuyProductID or BreakBuying.
 * IsPurchaserReady is cleared when a purchase or restore starts, so later requests from this
 * button are refused until it is set true again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class Purchaser : MonoBehaviour
{
    [HideInInspector]
    public UnityEvent onPurchaseStarted;

    [Tooltip("Event fired after a successful purchase of this product")]
    public OnPurchaseCompletedEvent onPurchaseComplete;
    [Tooltip("Event fired after a failed purchase of this product")]
    [HideInInspector]
    public OnPurchaseFailedEvent onPurchaseFailed;

    [Tooltip("[Optional] Displays the localized price from the app store")]
    [SerializeField]
    private Text priceText;
    
    #region Variables
    /// <summary>
    /// Only members that GenerateListOfProducts adds to the map resolve to a product id; indexing
    /// the map with any other member throws KeyNotFoundException.
    /// </summary>
    public enum ProductList
    {
        NONE,
        SMALL_HC,
        MEDIUM_HC,
        LARGE_HC,
        HUGE_HC,
        COLLOSAL_HC,
        EXT_OFF_1,
        EXT_OFF_2,
        SOFFER_1,
        SPE_OFF_L,
        SPE_OFF_M,
        SPE_OFF_S,
        SPE_OFF_XL,
        SPE_OFF_XXL,
        SPE_OFF_XXXL,
        SPECIALOFFER,
        SPECIALOFFER_1,
        WEL_OFF_1,
        WEL_OFF_2,
        WEL_OFF_3,
        LIVE_OFFER_1,
        LIVE_OFFER_2,
        LIVE_OFFER_3,
        LIVE_OFFER_4,
        LIVE_OFFER_5,
        LIVE_OFFER_6,
        LIVE_OFFER_7,
        LIVE_OFFER_8,
        EXT_OFF_3,
        EXT_OFF_4,
        EXT_OFF_5,
        EXT_OFF_11,
        CARDS_OFF_1,
        CARDS_OFF_2,
        CARDS_OFF_3,
        CARDS_OFF_4,
        CARDS_OFF_5

    }
	/// <summary>
	/// Blocks overlapping requests: BuyProductID and InternalStartRestore clear it, and within this
	/// class only InternalRestoreFinished sets it back to true.
	/// </summary>
	[HideInInspector]
	public bool IsPurchaserReady = true;
    public ProductList Package;
    public ProductType typeOfProduct;
    private Dictionary<ProductList, string> dictOfProducts;

    private string productID;
    public string ProductID
    {
        get
        {
            return productID;
        }
        private set
        {
            productID = value;
        }
    }
    private float timestampBuying;
    #endregion

    #region Init
    private void Awake()
    {
        GenerateListOfProducts();
    }
    private void OnEnable()
    {
        StartCoroutine(AddPurchaserToListWithDelay());
    }

    /// <summary>
    /// If ShopManager.Instance is still null after the half-second wait, the button is neither
    /// registered nor given a price, and only another OnEnable retries.
    /// </summary>
    private IEnumerator AddPurchaserToListWithDelay()
    {
        yield return new WaitForSeconds(0.5f);
        if (ShopManager.Instance != null)
        {
            ShopManager.Instance.AddPurchaserToList(this);
            UpdateText();
        }
    }

    private void OnDisable()
    {
        if (ShopManager.Instance != null)
        {
            ShopManager.Instance.RemovePurchaserFromList(this);
        }
    }
    /// <summary>
    /// Hiding the fade sets the Android back-button action to null, which also undoes the disabling
    /// done in BuyProduct.
    /// </summary>
    private void SetBackgroundFade(bool fadeEnabled)
    {
		FadeManager.Instance.Fade.SetActive (fadeEnabled);
		if(fadeEnabled)
		{
			GameData.Instance.disableAndroidBackButton();
		}
		else
		{
			GameData.Instance.setAndroidBackButtonAction(null);
		}
    }

    /// <summary>
    /// The map and ProductID are set only on the first call, while dictOfProducts is null, so a
    /// later change of Package needs ChangeProductID. NONE maps to "none" without the prefix; with
    /// a prefix "p.", SMALL_HC becomes "p.small_hc".
    /// </summary>
    public void GenerateListOfProducts()
    {
        if (dictOfProducts == null)
        {
            string prefix = ShopManager.GetProductIdPrefix();

            dictOfProducts = new Dictionary<ProductList, string>();

            dictOfProducts.Add(ProductList.NONE, "none");
            dictOfProducts.Add(ProductList.SMALL_HC, prefix + "small_hc");
            dictOfProducts.Add(ProductList.MEDIUM_HC, prefix + "medium_hc");
            dictOfProducts.Add(ProductList.LARGE_HC, prefix + "large_hc");
            dictOfProducts.Add(ProductList.HUGE_HC, prefix + "huge_hc");
            dictOfProducts.Add(ProductList.COLLOSAL_HC, prefix + "collosal_hc");

            dictOfProducts.Add(ProductList.EXT_OFF_1, prefix + "ext_off_1");
            dictOfProducts.Add(ProductList.EXT_OFF_2, prefix + "ext_off_2");

            dictOfProducts.Add(ProductList.SPE_OFF_L, prefix + "spe_off_l");
            dictOfProducts.Add(ProductList.SPE_OFF_M, prefix + "spe_off_m");
            dictOfProducts.Add(ProductList.SPE_OFF_S, prefix + "spe_off_s");
            dictOfProducts.Add(ProductList.SPE_OFF_XL, prefix + "spe_off_xl");
            dictOfProducts.Add(ProductList.SPE_OFF_XXL, prefix + "spe_off_xxl");
            dictOfProducts.Add(ProductList.SPE_OFF_XXXL, prefix + "spe_off_xxxl");

            dictOfProducts.Add(ProductList.WEL_OFF_1, prefix + "wel_off_1");
            dictOfProducts.Add(ProductList.WEL_OFF_2, prefix + "wel_off_2");
            dictOfProducts.Add(ProductList.WEL_OFF_3, prefix + "wel_off_3");

            dictOfProducts.Add(ProductList.LIVE_OFFER_1, prefix + "live_offer_1");
            dictOfProducts.Add(ProductList.LIVE_OFFER_2, prefix + "live_offer_2");
            dictOfProducts.Add(ProductList.LIVE_OFFER_3, prefix + "live_offer_3");
            dictOfProducts.Add(ProductList.LIVE_OFFER_4, prefix + "live_offer_4");
            dictOfProducts.Add(ProductList.LIVE_OFFER_5, prefix + "live_offer_5");
            dictOfProducts.Add(ProductList.LIVE_OFFER_6, prefix + "live_offer_6");
            dictOfProducts.Add(ProductList.LIVE_OFFER_7, prefix + "live_offer_7");
            dictOfProducts.Add(ProductList.LIVE_OFFER_8, prefix + "live_offer_8");

            dictOfProducts.Add(ProductList.EXT_OFF_3, prefix + "ext_off_3");
            dictOfProducts.Add(ProductList.EXT_OFF_4, prefix + "ext_off_4");
            dictOfProducts.Add(ProductList.EXT_OFF_5, prefix + "ext_off_5");
            dictOfProducts.Add(ProductList.EXT_OFF_11, prefix + "ext_off_11");


            dictOfProducts.Add(ProductList.CARDS_OFF_1, prefix + "cards_off_01");
            dictOfProducts.Add(ProductList.CARDS_OFF_2, prefix + "cards_off_2");
            dictOfProducts.Add(ProductList.CARDS_OFF_3, prefix + "cards_off_3");
            dictOfProducts.Add(ProductList.CARDS_OFF_4, prefix + "cards_off_4");
            dictOfProducts.Add(ProductList.CARDS_OFF_5, prefix + "cards_off_5");

            ProductID = dictOfProducts[Package];
        }
    }
    #endregion

    #region Buying
    /// <summary>
    /// Disables the Android back button before the asynchronous connection check, which receives
    /// ContinueByuing and BreakBuying as its two callbacks.
    /// </summary>
    public void BuyProduct()
    {
        onPurchaseStarted.Invoke();
        GameData.Instance.disableAndroidBackButton();
		StartCoroutine( InternetConnectionManager.Instance.checkConnection( ContinueByuing, BreakBuying ) );
	}

    /// <summary>
    /// After a forced initialization BuyProductID checks IsShopInitialized again, so the purchase
    /// goes ahead only if the shop reports initialized by then; otherwise the not-initialized popup
    /// appears.
    /// </summary>
    public void ContinueByuing()
    {
        ShopManager.Instance.IsNormalPurchase = true;
		if(ShopManager.Instance.IsShopInitialized)
		{
			BuyProductID(ProductID);
		}
		else
		{
			ShopManager.Instance.ForceShopInitialize(true);
			BuyProductID(ProductID);
		}
	}

	/// <summary>
	/// IsPurchaserReady is left as it was here because BuyProductID was never reached on this path.
	/// </summary>
	public void BreakBuying()
	{
		SetBackgroundFade (false);
        ShopManager.Instance.ShowNoInternetPopup();
        ShopManager.Instance.IsNormalPurchase = false;
    }
        
    /// <summary>
    /// IsPurchaserReady is cleared before the product lookup, so it also stays false when the
    /// product is missing or unavailable. Both refusal paths remove the fade and pass this button
    /// to the popup.
    /// </summary>
    public void BuyProductID(string productId)
    {
        if (ShopManager.Instance.IsShopInitialized && IsPurchaserReady)
        {
            IsPurchaserReady = false;

            Product product = ShopManager.Instance.GetProduct(productId);
            if (product != null && product.availableToPurchase)
            {
                ShopManager.Instance.InitiatePurchaseOnShopManager(product);
            }
            else
            {
                SetBackgroundFade(false);
                ShopManager.Instance.ShowPopupShopIsNotInitialized(this);
            }
        }
        else
        {
            SetBackgroundFade(false);
            ShopManager.Instance.ShowPopupShopIsNotInitialized(this);
        }
    }
	#endregion
	#region Restore
    /// <summary>
    /// Returns silently, with no popup, when the shop is not initialized or a request from this
    /// button is still in progress.
    /// </summary>
    public void RestorePurchases()
    {
		if (!ShopManager.Instance.IsShopInitialized)
        {
            return;
        }

        if(!IsPurchaserReady)
        {
            return;
        }

        InternalStartRestore();
        ShopManager.Instance.RestoreTransactions(InternalRestoreFinished);
	}

    /// <summary>
    /// These flags are set before RestoreTransactions is called; InternalRestoreFinished clears
    /// isRestore again.
    /// </summary>
    private void InternalStartRestore() {
        ShopManager.Instance.IsNormalPurchase = false;
        ShopManager.Instance.isRestore = true;
        IsPurchaserReady = false;
        SetBackgroundFade(true);
    }

    /// <summary>
    /// Both outcomes remove the fade, clear isRestore and re-arm the button.
    /// </summary>
    private void InternalRestoreFinished(bool success)
    {
        if (!success)
        {
            SetBackgroundFade(false);
            ShopManager.Instance.isRestore = false;
            IsPurchaserReady = true;
        }
        else
        {
            SetBackgroundFade(false);
            ShopManager.Instance.isRestore = false;
            IsPurchaserReady = true;
        }
    }
    #endregion

    #region Price
    /// <summary>
    /// Unity cannot serialize a generic UnityEvent directly, so these concrete Serializable
    /// subclasses let the events be wired in the Inspector.
    /// </summary>
    [Serializable]
    public class OnPurchaseCompletedEvent : UnityEvent<Product> { }
    [Serializable]
    public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }
    #endregion

    #region Text
    /// <summary>
    /// Shows the store price whenever the product is known and its price string is not null, even
    /// if that string is empty. Otherwise shows the localized BUY_BUTTON text. Nothing changes when
    /// priceText is unset.
    /// </summary>
    public void UpdateText()
    {
        Product productAux = ShopManager.Instance.GetProduct(ProductID);
        
        if (productAux != null)
        {
            string text = productAux.metadata.localizedPriceString;
            if (priceText != null && productAux.metadata.localizedPriceString != null)
            {
                priceText.text = text;
            }
            else if (priceText != null && text == null)
            {
                priceText.text = Localizer .text("BUY_BUTTON");
            }
        }
        else if (priceText != null)
        {
            priceText.text = Localizer.text("BUY_BUTTON");
        }
    }
    #endregion 

    /// <summary>
    /// Takes the first key whose id equals newID. With no match, Package stays as it was and
    /// ProductID is recomputed from it, so an unknown id silently keeps the old product.
    /// </summary>
    public void ChangeProductID(string newID)
    {
        foreach(KeyValuePair<ProductList, string> product in dictOfProducts)
        {
            if(product.Value == newID)
            {
                Package = product.Key;
                break;
            }
        }
        ProductID = dictOfProducts[Package];
    }
}
