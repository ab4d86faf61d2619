using UnityEngine;

/// <summary>
/// The screen shown when a live event run fails, with buttons to revive.
/// </summary>
public class FailureScreenHandler : MonoBehaviour
{
    /// <summary>The revive buttons, set by the scene.</summary>
    public GameObject reviveButtons;

    public void showFailureScreen()
    {
        gameObject.SetActive(true);
    }

    public void hideReviveButtons()
    {
        reviveButtons.SetActive(false);
    }
}
