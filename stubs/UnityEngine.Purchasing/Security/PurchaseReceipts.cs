// Stand-in for Unity IAP's IPurchaseReceipt, GooglePlayReceipt and AppleInAppPurchaseReceipt, written from this project's calls.
using System;

namespace UnityEngine.Purchasing.Security
{
    /// <summary>One purchase found in a validated receipt.</summary>
    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    /// <summary>A Google Play purchase; the kind the stand-in billing service issues.</summary>
    public class GooglePlayReceipt : IPurchaseReceipt
    {
        internal GooglePlayReceipt(string productID, string transactionID, DateTime purchaseDate)
        {
            this.productID = productID;
            this.transactionID = transactionID;
            this.purchaseDate = purchaseDate;
        }

        public string productID { get; private set; }
        public string transactionID { get; private set; }
        public DateTime purchaseDate { get; private set; }
    }

    /// <summary>
    /// An App Store purchase. The stand-in billing service is a Google Play store, so the
    /// validator never returns one; the type exists because the code tests for it.
    /// </summary>
    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        internal AppleInAppPurchaseReceipt(string productID, string transactionID, DateTime purchaseDate, int quantity)
        {
            this.productID = productID;
            this.transactionID = transactionID;
            this.purchaseDate = purchaseDate;
            this.quantity = quantity;
        }

        public string productID { get; private set; }
        public string transactionID { get; private set; }
        public DateTime purchaseDate { get; private set; }
        public int quantity { get; private set; }
    }
}
