using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message popup with a title, a message and two buttons, each running its action.
/// </summary>
public class PopupHandler : MonoBehaviour
{
    public Text titleText;
    public Text messageText;
    public Text firstButtonText;
    public Text secondButtonText;
    // When false, the buttons leave the popup open and their actions close it.
    public bool AutoCloseOnButtonClick = true;

    private Action _firstButtonAction;
    private Action _secondButtonAction;

    /// <summary>
    /// Shows the popup. popupName names it for the game's records; the sixth to tenth arguments
    /// are given only as empty or false by the game's calls, and the popup shows nothing for them.
    /// </summary>
    public void ShowPopup(string title, string message, string popupName, string firstButton, string secondButton,
                          string thirdButton, string extraText, bool option1, bool option2, bool option3,
                          Action firstButtonAction, Action secondButtonAction)
    {
        _firstButtonAction = firstButtonAction;
        _secondButtonAction = secondButtonAction;
        setText(titleText, title);
        setText(messageText, message);
        setText(firstButtonText, firstButton);
        setText(secondButtonText, secondButton);
        gameObject.SetActive(true);
    }

    public bool IsOpened()
    {
        return gameObject.activeSelf;
    }

    public void ClosePopup()
    {
        gameObject.SetActive(false);
    }

    /// <summary>Called by the first button: closes the popup (see AutoCloseOnButtonClick) and runs its action.</summary>
    public void FirstButtonPressed()
    {
        if (AutoCloseOnButtonClick)
        {
            ClosePopup();
        }
        if (_firstButtonAction != null)
        {
            _firstButtonAction();
        }
    }

    /// <summary>Called by the second button: closes the popup (see AutoCloseOnButtonClick) and runs its action.</summary>
    public void SecondButtonPressed()
    {
        if (AutoCloseOnButtonClick)
        {
            ClosePopup();
        }
        if (_secondButtonAction != null)
        {
            _secondButtonAction();
        }
    }

    private static void setText(Text text, string value)
    {
        if (text != null)
        {
            text.text = value;
        }
    }
}
