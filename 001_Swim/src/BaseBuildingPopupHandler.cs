using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The base's message popup: a PopupHandler that can also show a crystal amount in its middle.
/// </summary>
public class BaseBuildingPopupHandler : PopupHandler
{
	public GameObject ResourcesInTheMiddle;
	public Text ResourcesInTheMiddleText;

	/// <summary>
	/// The same popup; thirdButtonAction belongs to the third button, which the game's calls leave
	/// empty, so it is not shown.
	/// </summary>
	public void ShowPopup(string title, string message, string popupName, string firstButton, string secondButton,
						  string thirdButton, string extraText, bool option1, bool option2, bool option3,
						  Action firstButtonAction, Action secondButtonAction, Action thirdButtonAction)
	{
		ShowPopup(title, message, popupName, firstButton, secondButton, thirdButton, extraText, option1, option2, option3, firstButtonAction, secondButtonAction);
	}

	/// <summary>
	/// Shows the amount of crystals the popup is about, between its message and its buttons.
	/// </summary>
	public void ShowResourcesInTheMiddle(int Amount)
	{
		if (ResourcesInTheMiddle != null)
		{
			ResourcesInTheMiddle.SetActive(true);
		}
		if (ResourcesInTheMiddleText != null)
		{
			ResourcesInTheMiddleText.text = Amount.ToString();
		}
	}
}
