// Stand-in for the publisher's AppsFlyer wrapper (VGAppsFlyer), written from this project's calls.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace VGAppsFlyer
{
    /// <summary>Attribution events: kept in memory and logged; nothing is sent.</summary>
    public static class AppsFlyerIntegration
    {
        private static readonly List<string> trackedEvents = new List<string>();

        /// <summary>Records an event; eventValues may be null.</summary>
        public static void TrackEvent(string eventName, Dictionary<string, string> eventValues)
        {
            string line = eventName;
            if (eventValues != null)
            {
                foreach (KeyValuePair<string, string> pair in eventValues)
                {
                    line += " " + pair.Key + "=" + pair.Value;
                }
            }
            Record(line);
        }

        /// <summary>Records a store purchase with its receipt data and signature for validation.</summary>
        public static void TrackPurchaseWithValidationAndroid(string signature, string purchaseData, decimal price, string currency)
        {
            Record("purchase " + price.ToString(CultureInfo.InvariantCulture) + " " + currency + " data=" + purchaseData + " signature=" + signature);
        }

        private static void Record(string line)
        {
            trackedEvents.Add(line);
            Debug.Log("[AppsFlyer] " + line);
        }
    }
}
