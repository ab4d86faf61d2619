// Stand-in for the Swrve Unity SDK's push notification listener interface, written from this project's calls.
using System.Collections.Generic;

namespace SwrveUnity
{
    /// <summary>Told about a push notification, with its JSON content.</summary>
    public interface ISwrvePushNotificationListener
    {
        /// <summary>A notification arrived while the app was running.</summary>
        void OnNotificationReceived(Dictionary<string, object> notificationJson);

        /// <summary>The app was opened from a notification.</summary>
        void OnOpenedFromPushNotification(Dictionary<string, object> notificationJson);
    }
}
