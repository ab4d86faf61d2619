// Test-only control of the stand-in for Unity IAP's store; not part of Unity IAP.
namespace UnityEngine.Purchasing
{
    /// <summary>
    /// TEST-ONLY. The one way to make the stand-in billing service pay: a test calls
    /// PayNextPurchase for a product, and the next purchase of that product is paid and gets a
    /// receipt. Without it every purchase fails with PaymentDeclined. Neither the game nor the
    /// start calls this class.
    /// </summary>
    public static class StandInStoreForTests
    {
        /// <summary>The next purchase of productId is paid (calls add up: two calls pay two purchases).</summary>
        public static void PayNextPurchase(string productId)
        {
            BillingService.AllowOnePaidPurchase(productId);
        }

        /// <summary>Gives the store a price for productId, as a store console would.</summary>
        public static void SetPrice(string productId, decimal price, string isoCurrencyCode)
        {
            BillingService.SetPrice(productId, price, isoCurrencyCode);
        }

        /// <summary>Forgets the catalog, prices, pending purchases, issued receipts and unused payments.</summary>
        public static void Reset()
        {
            BillingService.Reset();
        }
    }
}
