using UnityEngine;

/// <summary>
/// The main menu's panels: currentActivePanel is the one shown, set by the menu as the player
/// moves between panels.
/// </summary>
public class MenuPanelsManager : MonoBehaviour
{
	public MenuPanel currentActivePanel;
}
