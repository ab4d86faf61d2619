using UnityEngine;

/// <summary>
/// The in-game panel holding the player's action buttons.
/// </summary>
public class IngameActionPanel : MonoBehaviour
{
    public GameObject actionButtons;
}
