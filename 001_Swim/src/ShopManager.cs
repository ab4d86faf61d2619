using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Persistent owner of the store: it initializes the billing service with the offers' products,
/// looks products and prices up, starts purchases and tells the purchase buttons, which register
/// with it while enabled, when one fails.
/// </summary>
public class ShopManager : MonoBehaviour, IStoreListener
{
    private static ShopManager instance = null;

    public static ShopManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>The chest opening panel that rewards paid as chests are shown on, set by the scene.</summary>
    public ChestOpeningPanelHandler ChestOpeningPanel;

    /// <summary>Set while a purchase started from a store button is going on.</summary>
    public bool IsNormalPurchase;

    /// <summary>Set when an offer's buy button is pressed: an offer purchase is going on.</summary>
    public bool IsPurchase;

    /// <summary>Set while purchases are being restored.</summary>
    public bool isRestore;

    /// <summary>Whether the store has finished initializing.</summary>
    public bool IsShopInitialized { get; private set; }

    /// <summary>Raised when the store has initialized.</summary>
    public event Action InitializationCompleted;

    private List<Purchaser> purchasers = new List<Purchaser>();

    private IStoreController storeController;

    private PotentialPurchaseOffer potentialPurchaseOffer;

    private void Awake()
    {
        // The first instance wins and survives scene loads; any later copy destroys itself.
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        if (instance == this)
        {
            InitializeStore();
        }
    }

    /// <summary>
    /// The store's catalog: one product for each offer suffix, its id the shop prefix and the
    /// suffix. Whether an offer is consumable is set on the purchaser when the offer is shown.
    /// </summary>
    private void InitializeStore()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (suffix productSuffix in Enum.GetValues(typeof(suffix)))
        {
            builder.AddProduct(GetProductIdPrefix() + productSuffix, ProductType.Consumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        IsShopInitialized = true;
        if (InitializationCompleted != null)
        {
            InitializationCompleted();
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("ShopManager: the store did not initialize: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        throw new NotImplementedException("shop: comes with its own issue");
    }

    /// <summary>
    /// A purchase that failed (unpaid, cancelled, unavailable) grants nothing: the buttons of that
    /// product take taps again and hear of the failure.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        IsNormalPurchase = false;
        foreach (Purchaser purchaser in purchasers.ToArray())
        {
            if (product != null && purchaser.ProductID == product.definition.id)
            {
                purchaser.IsPurchaserReady = true;
                purchaser.onPurchaseFailed.Invoke(product, reason);
            }
        }
    }

    public bool IsInitialized()
    {
        return IsShopInitialized;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void AddPurchaserToList(Purchaser purchaser)
    {
        if (!purchasers.Contains(purchaser))
        {
            purchasers.Add(purchaser);
        }
    }

    public void RemovePurchaserFromList(Purchaser purchaser)
    {
        purchasers.Remove(purchaser);
    }

    /// <summary>
    /// A store product id is the app's id, a dot and the product's suffix.
    /// </summary>
    public static string GetProductIdPrefix()
    {
        return Application.bundleIdentifier + ".";
    }

    public void ForceShopInitialize(bool force)
    {
        if (force || !IsShopInitialized)
        {
            InitializeStore();
        }
    }

    /// <summary>The store's product of that id, or null before the store has initialized.</summary>
    public Product GetProduct(string productId)
    {
        return storeController != null ? storeController.products.WithID(productId) : null;
    }

    public void InitiatePurchaseOnShopManager(Product product)
    {
        storeController.InitiatePurchase(product);
    }

    /// <summary>
    /// The store's price text of the offer product with that suffix; empty while the store knows
    /// no price for it.
    /// </summary>
    public string GetLocalizedPriceString(string transactionIdSuffix, Purchaser purchaser)
    {
        Product product = GetProduct(GetProductIdPrefix() + transactionIdSuffix);
        if (product == null || product.metadata.localizedPriceString == null)
        {
            return string.Empty;
        }
        return product.metadata.localizedPriceString;
    }

    /// <summary>
    /// Remembers, as the buy button is pressed, which product is bought for which offer.
    /// </summary>
    public void GeneratePotencialPurchaseOffer(string transactionIdSuffix, string productId, ShopOffer offer)
    {
        potentialPurchaseOffer = new PotentialPurchaseOffer
        {
            Id = productId,
            Offer = offer
        };
    }

    public PotentialPurchaseOffer GetPotencialPurchaseOffer()
    {
        return potentialPurchaseOffer;
    }

    /// <summary>
    /// Keeps the offer being bought in GameData, where the purchase's verification finds it.
    /// </summary>
    public void SavePotencialPurchaseOffer(string offerName, List<ShopItem> items)
    {
        GameData.Instance.CurrentOfferName = offerName;
        GameData.Instance.CurrentOfferItems = items;
    }

    public PurchaseEventArgs GetPurchaseArgs()
    {
        throw new NotImplementedException("shop: comes with its own issue");
    }

    public void ConsumeItems(Product product, List<ShopItem> items)
    {
        throw new NotImplementedException("shop: comes with its own issue");
    }

    public void ShowPopupShopIsNotInitialized()
    {
        throw new NotImplementedException("shop: comes with its own issue");
    }

    public void ShowNoInternetPopup()
    {
        throw new NotImplementedException("shop: comes with its own issue");
    }

    public void ShowPopupShopIsNotInitialized(Purchaser purchaser)
    {
        throw new NotImplementedException("shop: comes with its own issue");
    }

    public float GetAverageDollarPurchaseCost()
    {
        throw new NotImplementedException("shop: comes with its own issue");
    }

    public float GetLocalCurrencyToDollarConversionRate()
    {
        throw new NotImplementedException("shop: comes with its own issue");
    }

    public float GetProductLocalizedPrice(string transactionIdSuffix)
    {
        throw new NotImplementedException("shop: comes with its own issue");
    }
}
