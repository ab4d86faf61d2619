// Stand-in for Unity IAP's ProductType and PurchaseFailureReason, written from this project's calls.
namespace UnityEngine.Purchasing
{
    /// <summary>How the store treats a product once bought.</summary>
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    /// <summary>Why a purchase did not go through.</summary>
    public enum PurchaseFailureReason
    {
        /// <summary>The stand-in store was not told to pay for this purchase.</summary>
        PaymentDeclined,
        /// <summary>The product is not in the catalog the store was initialized with.</summary>
        ProductUnavailable,
        /// <summary>A paid purchase of this product still waits for ConfirmPendingPurchase.</summary>
        ExistingPurchasePending,
        SignatureInvalid,
        DuplicateTransaction,
        Unknown
    }
}
