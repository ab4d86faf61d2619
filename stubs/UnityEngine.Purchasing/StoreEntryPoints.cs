// Stand-in for Unity IAP's store entry points (UnityPurchasing, ConfigurationBuilder, IStoreListener, IStoreController), written for the game's missing ShopManager.
// No first-commit file calls these directly: ShopManager, the game's IAP controller (missing from the first
// commit), is where Unity IAP is initialized and purchases start. They are the way into the billing service.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    /// <summary>Receives the store's answers.</summary>
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    /// <summary>Store-specific extensions; the stand-in store has Google Play's.</summary>
    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreExtension
    {
    }

    /// <summary>Google Play's extension: restoring the player's purchases.</summary>
    public interface IGooglePlayStoreExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    /// <summary>Starts purchases on an initialized store.</summary>
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    /// <summary>The products the store was initialized with.</summary>
    public class ProductCollection
    {
        private readonly List<Product> products;

        internal ProductCollection(List<Product> products)
        {
            this.products = products;
        }

        public Product[] all
        {
            get { return products.ToArray(); }
        }

        public Product WithID(string id)
        {
            foreach (Product product in products)
            {
                if (product.definition.id == id)
                {
                    return product;
                }
            }
            return null;
        }
    }

    /// <summary>Collects the products the code defines before the store is initialized.</summary>
    public class ConfigurationBuilder
    {
        private readonly List<KeyValuePair<string, ProductType>> definitions = new List<KeyValuePair<string, ProductType>>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new KeyValuePair<string, ProductType>(id, type));
            return this;
        }

        internal List<KeyValuePair<string, ProductType>> Definitions
        {
            get { return definitions; }
        }
    }

    /// <summary>Initializes the store with the products the builder holds and answers the listener at once.</summary>
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.Definitions.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            StandInStoreController controller = new StandInStoreController(listener, BillingService.Initialize(builder.Definitions));
            listener.OnInitialized(controller, controller);
        }
    }

    /// <summary>
    /// A purchase is answered at once: paid (a receipt is issued and ProcessPurchase gets it)
    /// only when a test allowed it, otherwise OnPurchaseFailed with PaymentDeclined.
    /// </summary>
    internal class StandInStoreController : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions
    {
        private readonly IStoreListener listener;
        private readonly ProductCollection collection;

        internal StandInStoreController(IStoreListener listener, List<Product> products)
        {
            this.listener = listener;
            collection = new ProductCollection(products);
        }

        public ProductCollection products
        {
            get { return collection; }
        }

        public void InitiatePurchase(Product product)
        {
            Product known = product == null ? null : BillingService.Find(product.definition.id);
            if (known == null || !known.availableToPurchase)
            {
                Debug.Log("[stand-in store] purchase failed: product unavailable");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            string id = known.definition.id;
            if (BillingService.IsPending(id))
            {
                Debug.Log("[stand-in store] purchase of " + id + " failed: an earlier purchase is pending");
                listener.OnPurchaseFailed(known, PurchaseFailureReason.ExistingPurchasePending);
                return;
            }
            if (!BillingService.TryCharge(known))
            {
                Debug.Log("[stand-in store] purchase of " + id + " not paid");
                listener.OnPurchaseFailed(known, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            Debug.Log("[stand-in store] purchase of " + id + " paid, transaction " + known.transactionID);
            if (listener.ProcessPurchase(new PurchaseEventArgs(known)) == PurchaseProcessingResult.Pending)
            {
                BillingService.SetPending(id, true);
            }
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T ? (T)(object)this : default(T);
        }

        /// <summary>
        /// Delivers again to ProcessPurchase each paid purchase of the catalog's products, in the order they were
        /// paid (none when no purchase was paid), then tells the callback that the restore succeeded.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            foreach (BillingService.IssuedReceipt issued in BillingService.IssuedReceipts())
            {
                Product product = collection.WithID(issued.ProductId);
                if (product != null)
                {
                    product.receipt = issued.Receipt;
                    product.transactionID = issued.TransactionId;
                    Debug.Log("[stand-in store] restored " + issued.ProductId + ", transaction " + issued.TransactionId);
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
            }
            callback(true);
        }

        public void ConfirmPendingPurchase(Product product)
        {
            if (product != null)
            {
                BillingService.SetPending(product.definition.id, false);
            }
        }
    }
}
