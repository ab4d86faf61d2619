// Stand-in for Unity IAP's PurchaseEventArgs, written from this project's calls.
namespace UnityEngine.Purchasing
{
    /// <summary>Handed to the store listener for a paid purchase.</summary>
    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }
}
