using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Swim.Social;

namespace VGPlugins.VGCustomerSupport
{
    /// <summary>
    /// Builds a support page link from app, account, device, tracking, store and version ids and
    /// opens it in the system browser.
    /// </summary>
    public class VGCustomerSupport: MonoBehaviour
    {
        /// <summary>
        /// Used unless Initialize is called first; Initialize replaces it outright.
        /// </summary>
        private string SupportAddress = "http://m.support.example/support.php";

        public void Initialize(string url)
        {
            SupportAddress = url;
        }
        /// <summary>
        /// Returns id of this app
        /// </summary>
        /// <returns></returns>
        private static string GetAppId()
        {
            return (Swim.Social.SocialSDK.Instance.AppID.ToString());
        }

        /// <summary>
        /// Returns id of game version
        /// </summary>
        /// <returns></returns>
        private static string GetGameVersion()
        {
            return (Application.version);
        }

        /// <summary>
        /// Returns accound id
        /// </summary>
        /// <returns></returns>
        private static string GetAccountID()
        {
            return (Swim.Social.SocialSDK.Instance.AccountID.ToString());
        }

        /// <summary>
        /// Return id of user device
        /// </summary>
        /// <returns></returns>
        private static string GetDeviceID()
        {
            return (Swim.Social.SocialSDK.Instance.DeviceID.ToString());
        }

        /// <summary>
        /// Return user device model
        /// </summary>
        /// <returns></returns>
        private static string GetDeviceModel()
        {
            return (UnityEngine.SystemInfo.deviceModel.Trim());
        }

        /// <summary>
        /// Gets swrveId
        /// </summary>
        /// <returns></returns>
        private static string GetSwrveID()
        {
            return (SwrveComponent.Instance.SDK.UserId);
        }

        /// <summary>
        /// Get os name
        /// </summary>
        /// <returns></returns>
        private static string GetOsName()
        {
            return ("android");
        }

        /// <summary>
        /// Get os version
        /// </summary>
        /// <returns></returns>
        private static string GetOsVersion()
        {
            return (UnityEngine.SystemInfo.operatingSystem);
        }

        /// <summary>
        /// Gets store id
        /// </summary>
        /// <returns></returns>
        private string GetStoreID()
        {
            // Store id stays 0 for any store other than Google Play or Samsung Apps.
            int resutl = 0;

            var module = StandardPurchasingModule.Instance();
            // Store codes sent to the support page: Google Play gives 1, Samsung Apps gives 3.
            if (module.appStore == AppStore.GooglePlay)
            {
                resutl = 1;
            }
            else if (module.appStore == AppStore.SamsungApps)
            {
                resutl = 3;
            }
            return (resutl.ToString());
        }
        /// <summary>
        /// Open support site with parameters
        /// </summary>
        public void OpenSupportSite()
        {
            //swrve case
            string url = (string.Format("{0}?appid={1}&aid={2}&did={3}&sid={4}&dm={5}&osn={6}&osv={7}&storeid={8}&gv={9}", new object[] {
                SupportAddress,
                GetAppId(),
                GetAccountID(),
                GetDeviceID(),
                GetSwrveID(),
                WWW.EscapeURL(GetDeviceModel()),
                GetOsName(),
                GetOsVersion(),
                GetStoreID(),
                 GetGameVersion()
            }));
            // Only the device model is URL-escaped; every other value goes into the query string
            // as it is.
            Application.OpenURL(url);
        }
        
    }
}
