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

    /// <summary>
    /// The message popup the shop tells the player with (store unavailable, no internet, not
    /// enough currency), and the shop panel its "not enough" message opens; set by the scene that
    /// shows the shop. Without them the message is only logged.
    /// </summary>
    public PopupHandler Popup;
    public GameObject ShopPanel;

    /// <summary>Whether the store has finished initializing.</summary>
    public bool IsShopInitialized { get; private set; }

    /// <summary>Raised when the store has initialized.</summary>
    public event Action InitializationCompleted;

    private List<Purchaser> purchasers = new List<Purchaser>();

    private IStoreController storeController;

    private IExtensionProvider storeExtensions;

    private PotentialPurchaseOffer potentialPurchaseOffer;

    private PurchaseEventArgs purchaseArgs;

    /// <summary>
    /// Set when the shop's component is ShopVerificationOnSWIM: purchases are then verified by the
    /// social server instead of locally.
    /// </summary>
    protected ShopVerificationOnSWIM VerificationOnSWIM;

    protected virtual void Awake()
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
        storeExtensions = extensions;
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

    /// <summary>
    /// A paid purchase from the store. Its receipt is validated locally (ShopLocalVerification), or
    /// by the social server when the shop is a ShopVerificationOnSWIM; a receipt that fails is the failed path and grants nothing. A valid one is recorded as a
    /// verified purchase and granted (ProcessPurchaseInternal). A transaction whose items were
    /// already granted, delivered again, grants nothing.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Product product = e.purchasedProduct;
        if (GameData.Instance.IsPurchaseTransactionConsumed(product.transactionID))
        {
            Debug.Log("ShopManager: transaction " + product.transactionID + " was already granted");
            return PurchaseProcessingResult.Complete;
        }

        string productIdSuffix = GetProductIdSuffix(product.definition.id);
        List<ShopItem> items;
        if (potentialPurchaseOffer != null && potentialPurchaseOffer.Id == product.definition.id)
        {
            items = potentialPurchaseOffer.Offer != null ? potentialPurchaseOffer.Offer.ShopItems : GameData.Instance.CurrentOfferItems;
        }
        else
        {
            items = GetProductItems(productIdSuffix);
        }

        if (VerificationOnSWIM != null)
        {
            // The server's answer decides: the coroutine grants (ProcessPurchaseInternal) and
            // consumes a verified purchase, or fails it.
            StartCoroutine(VerificationOnSWIM.PurchaseVerification(e, isRestore, productIdSuffix, GetProductDollarPrice(product.definition.id), items));
            return PurchaseProcessingResult.Complete;
        }

        if (!ShopLocalVerification.VerifyPurchase(e, items))
        {
            Debug.LogWarning("ShopManager: the receipt of " + product.definition.id + " did not validate");
            OnPurchaseFailed(product, PurchaseFailureReason.SignatureInvalid);
            return PurchaseProcessingResult.Complete;
        }

        GameData.Instance.AddVerifiedPurchase(productIdSuffix, GetProductDollarPrice(product.definition.id));
        ProcessPurchaseInternal(e, isRestore);
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Grants a verified purchase: a product with items of its own (a gem pack) gives them, then
    /// the buttons of the product take taps again and hear of the completion; an offer's popup
    /// grants the offer's items there (ConsumeItems).
    /// </summary>
    public void ProcessPurchaseInternal(PurchaseEventArgs args, bool isRestoreTransaction)
    {
        purchaseArgs = args;
        Product product = args.purchasedProduct;
        List<ShopItem> productItems = GetProductItems(GetProductIdSuffix(product.definition.id));
        if (productItems.Count > 0)
        {
            ConsumeItems(product, productItems);
        }

        IsNormalPurchase = false;
        if (isRestoreTransaction)
        {
            isRestore = false;
        }
        foreach (Purchaser purchaser in purchasers.ToArray())
        {
            if (purchaser.ProductID == product.definition.id)
            {
                purchaser.IsPurchaserReady = true;
                purchaser.onPurchaseComplete.Invoke(product);
            }
        }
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

    /// <summary>
    /// Asks the store to deliver the player's earlier purchases again (to ProcessPurchase); the
    /// callback hears whether the restore succeeded.
    /// </summary>
    public void RestoreTransactions(Action<bool> callback)
    {
        storeExtensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(callback);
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

    /// <summary>The last verified purchase (null before one), whose product the completion handlers grant.</summary>
    public PurchaseEventArgs GetPurchaseArgs()
    {
        return purchaseArgs;
    }

    /// <summary>
    /// Grants the items once per store transaction: gems, coins, crystals and skill cards (each
    /// card "SKILL_ID amount" adds that many tokens), then saves. A product without a transaction
    /// (not paid) or whose transaction was already granted gives nothing.
    /// </summary>
    public void ConsumeItems(Product product, List<ShopItem> items)
    {
        if (product == null || string.IsNullOrEmpty(product.transactionID) || GameData.Instance.IsPurchaseTransactionConsumed(product.transactionID))
        {
            return;
        }
        GameData.Instance.AddConsumedPurchaseTransaction(product.transactionID);
        foreach (ShopItem item in items)
        {
            string source = string.IsNullOrEmpty(item.PurchaseSource) ? product.definition.id : item.PurchaseSource;
            if (item.GemsAmount > 0)
            {
                GameData.Instance.addGems(item.GemsAmount, source, item.SendCurrencyGivenEvent);
            }
            if (item.CoinsAmount > 0)
            {
                GameData.Instance.addCoins(item.CoinsAmount, source, item.SendCurrencyGivenEvent);
            }
            if (item.CrystalsAmount > 0)
            {
                GameData.Instance.addCrystals(item.CrystalsAmount, source);
            }
            if (item.SkillCards != null)
            {
                foreach (string card in item.SkillCards)
                {
                    string[] parts = card.Split(' ');
                    GameData.Instance.addTokens(parts[0], parts.Length > 1 ? int.Parse(parts[1]) : 1);
                }
            }
        }
        GameData.Instance.savePlayerData();
    }

    public void ShowPopupShopIsNotInitialized()
    {
        ShowMessage("SHOP_NOT_INITIALIZED", "SHOP_NOT_INITIALIZED_DESC");
    }

    public void ShowNoInternetPopup()
    {
        ShowMessage("NO_INTERNET_CONNECTION", "NO_INTERNET_CONNECTION_DESC");
    }

    /// <summary>
    /// The purchase of that button could not start. When the store is up but lacks its product,
    /// the button had already been blocked for the purchase: it takes taps again.
    /// </summary>
    public void ShowPopupShopIsNotInitialized(Purchaser purchaser)
    {
        IsNormalPurchase = false;
        Product product = GetProduct(purchaser.ProductID);
        if (IsShopInitialized && (product == null || !product.availableToPurchase))
        {
            purchaser.IsPurchaserReady = true;
        }
        ShowPopupShopIsNotInitialized();
    }

    /// <summary>
    /// Tells the player that missing more of a currency are needed (titleKey names it); the
    /// popup's first button opens the shop.
    /// </summary>
    public void ShowNotEnoughCurrencyPopup(string titleKey, int missing)
    {
        if (Popup == null)
        {
            Debug.Log("ShopManager: " + titleKey + " " + missing);
            return;
        }
        Popup.ShowPopup(Localizer.text(titleKey), missing.ToString(), titleKey, Localizer.text("SHOP"), Localizer.text("CANCEL"),
            string.Empty, string.Empty, false, false, false,
            () =>
            {
                if (ShopPanel != null)
                {
                    ShopPanel.SetActive(true);
                }
            },
            null);
    }

    private void ShowMessage(string titleKey, string messageKey)
    {
        if (Popup == null)
        {
            Debug.Log("ShopManager: " + titleKey);
            return;
        }
        Popup.ShowPopup(Localizer.text(titleKey), Localizer.text(messageKey), titleKey, Localizer.text("OK"), string.Empty,
            string.Empty, string.Empty, false, false, false, null, null);
    }

    /// <summary>The average dollar price of the player's verified purchases; 0 before the first.</summary>
    public float GetAverageDollarPurchaseCost()
    {
        List<float> prices = GameData.Instance.GetVerifiedPurchasesDollarPrices();
        if (prices.Count == 0)
        {
            return 0f;
        }
        float total = 0f;
        foreach (float price in prices)
        {
            total += price;
        }
        return total / prices.Count;
    }

    /// <summary>
    /// Dollars per unit of the store's local currency, from the first product whose local price
    /// the store knows (its dollar price over its local price). While the store knows no price,
    /// local prices are taken as dollars (1).
    /// </summary>
    public float GetLocalCurrencyToDollarConversionRate()
    {
        foreach (suffix productSuffix in Enum.GetValues(typeof(suffix)))
        {
            float localPrice = GetProductLocalizedPrice(productSuffix.ToString());
            float dollarPrice = GetProductDollarPrice(GetProductIdPrefix() + productSuffix);
            if (localPrice > 0f && dollarPrice > 0f)
            {
                return dollarPrice / localPrice;
            }
        }
        return 1f;
    }

    /// <summary>The store's price of the product with that suffix in the local currency; 0 while unknown.</summary>
    public float GetProductLocalizedPrice(string transactionIdSuffix)
    {
        Product product = GetProduct(GetProductIdPrefix() + transactionIdSuffix);
        return product != null ? (float)product.metadata.localizedPrice : 0f;
    }

    /// <summary>The product's price in dollars from its product data; 0 for a product without data.</summary>
    public float GetProductDollarPrice(string productId)
    {
        ShopProduct data = GetProductData(GetProductIdSuffix(productId));
        return data != null ? data.DollarPrice : 0f;
    }

    private static string GetProductIdSuffix(string productId)
    {
        string prefix = GetProductIdPrefix();
        return productId.StartsWith(prefix) ? productId.Substring(prefix.Length) : productId;
    }

    private List<ShopItem> GetProductItems(string productIdSuffix)
    {
        ShopProduct data = GetProductData(productIdSuffix);
        return data != null && data.Items != null ? data.Items : new List<ShopItem>();
    }

    private static ShopProduct GetProductData(string productIdSuffix)
    {
        return Resources.Load<ShopProduct>("Config/ShopProducts/" + productIdSuffix);
    }
}
