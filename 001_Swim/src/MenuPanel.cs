using UnityEngine;

/// <summary>
/// One panel of the main menu (the space base panel is one); MenuPanelsManager tells which is shown.
/// </summary>
public class MenuPanel : MonoBehaviour
{
}
