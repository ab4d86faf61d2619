using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens a screen of the main menu by its link name (e.g. "menudailyrewards"), from a popup or a
/// push notification. The menu scene sets which panel each link opens.
/// </summary>
public class Deeplink : MonoBehaviour
{
    /// <summary>A link name and the menu panel it opens.</summary>
    [Serializable]
    public class Target
    {
        public string link;
        public GameObject panel;
    }

    public List<Target> targets = new List<Target>();

    private static Deeplink instance = null;

    public static Deeplink Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Shows the panel of the link; an unknown link is logged and ignored. fromNotification tells
    /// that a push notification carried the link; it opens the same panel.
    /// </summary>
    public void execute(string link, bool fromNotification = true)
    {
        Target target = targets.Find(t => t.link == link);
        if (target == null || target.panel == null)
        {
            Debug.LogWarning("Deeplink: no screen for " + link);
            return;
        }
        target.panel.SetActive(true);
        MenuPanelsManager panels = FindObjectOfType<MenuPanelsManager>();
        MenuPanel panel = target.panel.GetComponent<MenuPanel>();
        if (panels != null && panel != null)
        {
            panels.currentActivePanel = panel;
        }
    }
}
