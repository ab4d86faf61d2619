// Stand-in for the Swrve Unity SDK's SwrveComponent, written from this project's calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using SwrveUnity;

/// <summary>The Swrve SDK's scene component; Instance is the one in the scene.</summary>
public class SwrveComponent : MonoBehaviour
{
    public static SwrveComponent Instance;

    public SwrveSDK SDK;

    public SwrveConfig Config = new SwrveConfig();

    private void Awake()
    {
        Instance = this;
        SDK = new SwrveSDK();
    }

    /// <summary>The device hands a push notification that arrived while the app runs to the config's listener.</summary>
    public void NotificationReceived(Dictionary<string, object> notificationJson)
    {
        if (Config.PushNotificationListener != null)
        {
            Config.PushNotificationListener.OnNotificationReceived(notificationJson);
        }
    }

    /// <summary>The device hands the push notification the app was opened from to the config's listener.</summary>
    public void OpenedFromPushNotification(Dictionary<string, object> notificationJson)
    {
        if (Config.PushNotificationListener != null)
        {
            Config.PushNotificationListener.OnOpenedFromPushNotification(notificationJson);
        }
    }
}

namespace SwrveUnity
{
    /// <summary>The SDK's settings: here only who is told about push notifications.</summary>
    public class SwrveConfig
    {
        public ISwrvePushNotificationListener PushNotificationListener;
    }

    /// <summary>The SDK object: here only the user id, a new random id for each SDK instance.</summary>
    public class SwrveSDK
    {
        public SwrveSDK()
        {
            UserId = Guid.NewGuid().ToString();
        }

        public string UserId { get; private set; }
    }
}
