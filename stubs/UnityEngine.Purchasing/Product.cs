// Stand-in for Unity IAP's Product, ProductDefinition and ProductMetadata, written from this project's calls.
namespace UnityEngine.Purchasing
{
    /// <summary>What the code defined for a product: its id and type.</summary>
    public class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    /// <summary>
    /// What the store tells about a product. The stand-in store knows a price only when one was
    /// given to it (StandInStoreForTests.SetPrice); otherwise localizedPriceString and
    /// isoCurrencyCode are null and localizedPrice is 0.
    /// </summary>
    public class ProductMetadata
    {
        internal ProductMetadata(string localizedPriceString, decimal localizedPrice, string isoCurrencyCode)
        {
            this.localizedPriceString = localizedPriceString;
            this.localizedPrice = localizedPrice;
            this.isoCurrencyCode = isoCurrencyCode;
        }

        public string localizedPriceString { get; private set; }
        public decimal localizedPrice { get; private set; }
        public string isoCurrencyCode { get; private set; }
    }

    /// <summary>
    /// A product of the store's catalog. receipt and transactionID are set by a paid purchase
    /// and stay null otherwise.
    /// </summary>
    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }
    }
}
