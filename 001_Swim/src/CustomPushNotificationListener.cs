using System.Collections.Generic;
using SwrveUnity;
using UnityEngine;

public class CustomPushNotificationListener : ISwrvePushNotificationListener
{
    //Called when notification is received when the app is running
    public void OnNotificationReceived(Dictionary<string, object> notificationJson)
    {
        // The deep link is read from the "_sd" key. A non-string value becomes null through "as"
        // and is still passed on.
        if(notificationJson.ContainsKey("_sd"))
        {
            string deeplink = notificationJson["_sd"] as string;
            ProcessDeeplink(deeplink);
        }
    }

    //Called when notification is received when the app is NOT running
    public void OnOpenedFromPushNotification(Dictionary<string, object> notificationJson)
    {
        if(notificationJson.ContainsKey("_sd"))
        {
            string deeplink = notificationJson["_sd"] as string;
            ProcessDeeplink(deeplink);
        }
    }

    private static void ProcessDeeplink(string deeplink)
    {
        // With no Deeplink instance, the link is dropped.
        if(Deeplink.Instance!=null)
        {
            Deeplink.Instance.execute(deeplink);
        }
    }
}
