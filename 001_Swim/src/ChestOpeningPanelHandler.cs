using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The panel that opens reward chests. Callers fill in what to open and what follows, then
/// activate it; the opening itself comes with the crates' own issue.
/// </summary>
public class ChestOpeningPanelHandler : MonoBehaviour
{
    /// <summary>The chests to open.</summary>
    public List<TokenCurrencyChest> ChestsConfigs;

    /// <summary>Whether opening sends the purchase analytics event.</summary>
    public bool SendPurchaseAnalytics;

    /// <summary>Run when the continue button is pressed.</summary>
    public Action ContinueButtonAction;

    /// <summary>Leaves out the button that doubles the chest, for the next opening only.</summary>
    public bool SkipDoubleChestButtonOnce;

    /// <summary>The scene to load when the panel closes.</summary>
    public string SceneToLoad;
}
