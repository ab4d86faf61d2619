using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent manager of local push notifications. Nothing reaches the device: scheduled
/// notifications are kept in memory, one per id, and logged.
/// </summary>
public class PushNotificationsManager : MonoBehaviour
{
    private static PushNotificationsManager instance = null;

    public static PushNotificationsManager Instance
    {
        get
        {
            return instance;
        }
    }

    private class ScheduledNotification
    {
        public DateTime fireTime;
        public string title;
        public string message;
    }

    private readonly Dictionary<LocalPushNotificationIds, ScheduledNotification> _scheduled = new Dictionary<LocalPushNotificationIds, ScheduledNotification>();

    private void Awake()
    {
        // The first instance wins and survives scene loads; any later copy destroys itself.
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Remote notifications come through Swrve; their deep links go to the game's Deeplink.
    private void Start()
    {
        if (SwrveComponent.Instance != null)
        {
            SwrveComponent.Instance.Config.PushNotificationListener = new CustomPushNotificationListener();
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Schedules the notification to fire after delay; a notification already scheduled with the
    /// same id is replaced.
    /// </summary>
    public void ScheduleLocalNotification(LocalPushNotificationIds id, TimeSpan delay, string title, string message)
    {
        ScheduledNotification notification = new ScheduledNotification();
        notification.fireTime = DateTime.Now + delay;
        notification.title = title;
        notification.message = message;
        _scheduled[id] = notification;

        Debug.Log("PushNotifications: scheduled " + id + " at " + notification.fireTime.ToString("u") + " \"" + title + "\": " + message);
    }

    public void CancelNotification(LocalPushNotificationIds id)
    {
        if (_scheduled.Remove(id))
        {
            Debug.Log("PushNotifications: cancelled " + id);
        }
    }
}
