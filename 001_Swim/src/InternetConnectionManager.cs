using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Persistent manager that tells whether the device can reach the internet, from
/// Application.internetReachability.
/// </summary>
public class InternetConnectionManager : MonoBehaviour
{
    private static InternetConnectionManager instance = null;

    public static InternetConnectionManager Instance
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

    public bool isConnected()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    /// <summary>
    /// Coroutine: runs onConnected when the internet is reachable, onNotConnected otherwise.
    /// Either callback may be null.
    /// </summary>
    public IEnumerator checkConnection(Action onConnected, Action onNotConnected)
    {
        if (isConnected())
        {
            if (onConnected != null)
            {
                onConnected();
            }
        }
        else if (onNotConnected != null)
        {
            onNotConnected();
        }
        yield break;
    }
}
