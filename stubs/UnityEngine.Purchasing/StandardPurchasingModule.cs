// Stand-in for Unity IAP's StandardPurchasingModule and AppStore, written from this project's calls.
namespace UnityEngine.Purchasing
{
    /// <summary>The stores Unity IAP can talk to (only those the code compares against).</summary>
    public enum AppStore
    {
        GooglePlay,
        SamsungApps
    }

    /// <summary>
    /// The purchasing module. The stand-in billing service issues Google Play style receipts,
    /// so the module reports Google Play.
    /// </summary>
    public class StandardPurchasingModule
    {
        private static StandardPurchasingModule instance;

        private StandardPurchasingModule()
        {
            appStore = AppStore.GooglePlay;
        }

        public static StandardPurchasingModule Instance()
        {
            if (instance == null)
            {
                instance = new StandardPurchasingModule();
            }
            return instance;
        }

        public AppStore appStore { get; private set; }
    }
}
