using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A tab button of the live events panel. Pressing it raises OnClick with its index.
/// </summary>
public class LiveEventButtonHandler : MonoBehaviour
{
    public Text buttonText;
    /// <summary>Shown while the tab is selected.</summary>
    public GameObject selectedState;

    public Action<int> OnClick;

    private int _index;

    public void SetButton(string buttonName, int inIndex, int tournamentId)
    {
        _index = inIndex;
        if (buttonText != null)
        {
            buttonText.text = buttonName;
        }
    }

    public void Select(bool selected)
    {
        if (selectedState != null)
        {
            selectedState.SetActive(selected);
        }
    }

    /// <summary>Called by the tab's button.</summary>
    public void ButtonPressed()
    {
        if (OnClick != null)
        {
            OnClick(_index);
        }
    }
}
