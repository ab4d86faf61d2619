using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop's notification badges: each badge sits over the tile it marks, at the same offset,
/// and follows it when the tiles move.
/// </summary>
public class NotificationCounter : MonoBehaviour
{
    public List<RectTransform> Notifications = new List<RectTransform>();
    // The tile each badge marks, in the badges' order.
    public List<RectTransform> MarkedTiles = new List<RectTransform>();
    public Vector3 Offset;

    public void RefreshNotificationOffsets()
    {
        for (int i = 0; i < Notifications.Count; i++)
        {
            Notifications[i].position = MarkedTiles[i].position + Offset;
        }
    }
}
