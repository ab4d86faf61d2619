using System;
using UnityEngine;

/// <summary>
/// Persistent entry point for what the Android back button (Escape) does. The action is kept by
/// GameData, whose back-button handlers run it on Escape.
/// </summary>
public class AndroidBackButtonManager : MonoBehaviour
{
    private static AndroidBackButtonManager instance = null;

    public static AndroidBackButtonManager Instance
    {
        get
        {
            return instance;
        }
    }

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

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// The next back press runs backAction; null leaves the back press with nothing to do.
    /// </summary>
    public void SetAndroidBackButton(Action backAction)
    {
        GameData.Instance.setAndroidBackButtonAction(backAction);
    }

    public void ClearAndroidBackButton()
    {
        GameData.Instance.setAndroidBackButtonAction(null);
    }
}
