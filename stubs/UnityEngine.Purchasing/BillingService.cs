// Stand-in for the store behind Unity IAP (the billing service), written from this project's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The stand-in billing service: the catalog the code initialized the store with, the
    /// purchases a test told it to pay for, and every receipt it issued. A purchase is paid only
    /// when StandInStoreForTests.PayNextPurchase was called for its product; otherwise it fails
    /// with PaymentDeclined. Receipts are Google Play style:
    /// {"Store":"GooglePlay","TransactionID":id,"Payload":"{\"json\":...,\"signature\":...}"},
    /// where json holds orderId, productId, purchaseTime, purchaseState and purchaseToken, and
    /// signature is Sign(GooglePlayTangle.Data(), json).
    /// </summary>
    internal static class BillingService
    {
        internal class IssuedReceipt
        {
            public string ProductId;
            public string TransactionId;
            public string PurchaseToken;
            public DateTime PurchaseDate;
            public string Receipt;
        }

        private class Price
        {
            public decimal Amount;
            public string Currency;
        }

        private static readonly Dictionary<string, Product> catalog = new Dictionary<string, Product>();
        private static readonly Dictionary<string, int> paidPurchasesToCome = new Dictionary<string, int>();
        private static readonly Dictionary<string, Price> prices = new Dictionary<string, Price>();
        private static readonly Dictionary<string, IssuedReceipt> issuedByTransaction = new Dictionary<string, IssuedReceipt>();
        private static readonly HashSet<string> pendingProducts = new HashSet<string>();
        // Never reset, so a transaction id is never issued twice in one process.
        private static long transactionCounter;

        /// <summary>Fills the catalog with the products the code defined; returns them.</summary>
        internal static List<Product> Initialize(IEnumerable<KeyValuePair<string, ProductType>> definitions)
        {
            List<Product> products = new List<Product>();
            foreach (KeyValuePair<string, ProductType> definition in definitions)
            {
                Product product;
                if (!catalog.TryGetValue(definition.Key, out product))
                {
                    product = new Product(new ProductDefinition(definition.Key, definition.Key, definition.Value), MetadataFor(definition.Key));
                    catalog.Add(definition.Key, product);
                }
                products.Add(product);
            }
            return products;
        }

        internal static Product Find(string productId)
        {
            Product product;
            return productId != null && catalog.TryGetValue(productId, out product) ? product : null;
        }

        internal static void AllowOnePaidPurchase(string productId)
        {
            int count;
            paidPurchasesToCome.TryGetValue(productId, out count);
            paidPurchasesToCome[productId] = count + 1;
        }

        internal static void SetPrice(string productId, decimal amount, string currency)
        {
            prices[productId] = new Price { Amount = amount, Currency = currency };
            Product product = Find(productId);
            if (product != null)
            {
                product.metadata = MetadataFor(productId);
            }
        }

        internal static bool IsPending(string productId)
        {
            return pendingProducts.Contains(productId);
        }

        internal static void SetPending(string productId, bool pending)
        {
            if (pending)
            {
                pendingProducts.Add(productId);
            }
            else
            {
                pendingProducts.Remove(productId);
            }
        }

        /// <summary>
        /// Charges the product if a paid purchase was allowed for it: issues a receipt and a
        /// transaction id, records them and sets them on the product. Returns false (nothing
        /// charged) otherwise.
        /// </summary>
        internal static bool TryCharge(Product product)
        {
            string productId = product.definition.id;
            int count;
            if (!paidPurchasesToCome.TryGetValue(productId, out count) || count <= 0)
            {
                return false;
            }
            paidPurchasesToCome[productId] = count - 1;

            transactionCounter++;
            DateTime now = DateTime.UtcNow;
            IssuedReceipt issued = new IssuedReceipt();
            issued.ProductId = productId;
            issued.TransactionId = "GPA.STANDIN." + transactionCounter.ToString("D6", CultureInfo.InvariantCulture);
            issued.PurchaseToken = Guid.NewGuid().ToString("N");
            issued.PurchaseDate = now;

            Dictionary<string, object> purchase = new Dictionary<string, object>();
            purchase.Add("orderId", issued.TransactionId);
            purchase.Add("productId", productId);
            purchase.Add("purchaseTime", (long)(now - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds);
            purchase.Add("purchaseState", 0L);
            purchase.Add("purchaseToken", issued.PurchaseToken);
            string json = MiniJson.Encode(purchase);

            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload.Add("json", json);
            payload.Add("signature", Sign(GooglePlayTangle.Data(), json));

            Dictionary<string, object> envelope = new Dictionary<string, object>();
            envelope.Add("Store", "GooglePlay");
            envelope.Add("TransactionID", issued.TransactionId);
            envelope.Add("Payload", MiniJson.Encode(payload));
            issued.Receipt = MiniJson.Encode(envelope);

            issuedByTransaction.Add(issued.TransactionId, issued);
            product.receipt = issued.Receipt;
            product.transactionID = issued.TransactionId;
            return true;
        }

        /// <summary>The receipts this service issued, in the order the purchases were paid.</summary>
        internal static List<IssuedReceipt> IssuedReceipts()
        {
            List<IssuedReceipt> receipts = new List<IssuedReceipt>(issuedByTransaction.Values);
            receipts.Sort((x, y) => string.CompareOrdinal(x.TransactionId, y.TransactionId));
            return receipts;
        }

        /// <summary>The record of a receipt this service issued, or null for any other text.</summary>
        internal static IssuedReceipt FindIssued(string receipt)
        {
            Dictionary<string, object> envelope = MiniJson.JsonDecode(receipt) as Dictionary<string, object>;
            object transactionId;
            if (envelope == null || !envelope.TryGetValue("TransactionID", out transactionId) || !(transactionId is string))
            {
                return null;
            }
            IssuedReceipt issued;
            if (issuedByTransaction.TryGetValue((string)transactionId, out issued) && issued.Receipt == receipt)
            {
                return issued;
            }
            return null;
        }

        /// <summary>
        /// The receipt signature: 64-bit FNV-1a over the key bytes followed by the UTF-8 bytes of
        /// the purchase json, as 16 lower-case hex digits. Not cryptography: it only ties a
        /// receipt to the key the validator is given.
        /// </summary>
        internal static string Sign(byte[] key, string json)
        {
            ulong hash = 14695981039346656037UL;
            foreach (byte b in key)
            {
                hash = (hash ^ b) * 1099511628211UL;
            }
            foreach (byte b in Encoding.UTF8.GetBytes(json))
            {
                hash = (hash ^ b) * 1099511628211UL;
            }
            return hash.ToString("x16", CultureInfo.InvariantCulture);
        }

        internal static void Reset()
        {
            catalog.Clear();
            paidPurchasesToCome.Clear();
            prices.Clear();
            issuedByTransaction.Clear();
            pendingProducts.Clear();
        }

        private static ProductMetadata MetadataFor(string productId)
        {
            Price price;
            if (!prices.TryGetValue(productId, out price))
            {
                return new ProductMetadata(null, 0m, null);
            }
            string text = price.Amount.ToString("0.00", CultureInfo.InvariantCulture) + " " + price.Currency;
            return new ProductMetadata(text, price.Amount, price.Currency);
        }
    }
}
