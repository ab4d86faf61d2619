using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

// Handles that little yellow notication hint that pops up over a building when the player can do something.
// Example: If player can upgrade a building, a yellow arrow will pop up on top of it. 

public class BaseBuildingMenuNotificationHintHandler : MonoBehaviour 
{
	public GameObject NotificationHint;
	public Text NotificationHintText;

	/// <summary>
	/// Only the text is set; showing or hiding NotificationHint is left to the caller.
	/// </summary>
	public void SetText(string TextToSet)
	{
		NotificationHintText.text = TextToSet;
	}
}
