using System;
using UnityEngine;

/// <summary>
/// The "no internet connection" popup of a screen. Its Retry button hides the popup and runs the
/// action the popup was shown with.
/// </summary>
public class CheckInternetConnection : MonoBehaviour
{
    /// <summary>The popup object, set by the scene.</summary>
    public GameObject popup;

    private Action _retryCheckConnection;

    /// <summary>
    /// Shows the popup and keeps retryCheckConnection for its Retry button. Returns false when
    /// there is no popup to show, so the caller carries on without it.
    /// </summary>
    public bool showPopup(Action retryCheckConnection)
    {
        if (popup == null)
        {
            return false;
        }

        _retryCheckConnection = retryCheckConnection;
        popup.SetActive(true);
        return true;
    }

    /// <summary>
    /// The Retry button's handler (wired by the scene).
    /// </summary>
    public void retry()
    {
        popup.SetActive(false);

        Action retryAction = _retryCheckConnection;
        _retryCheckConnection = null;
        if (retryAction != null)
        {
            retryAction();
        }
    }
}
