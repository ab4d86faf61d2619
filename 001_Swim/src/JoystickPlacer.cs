using UnityEngine;

/// <summary>
/// The on-screen joystick's placer; the base scene holds one, and the base tutorial and the base
/// controller keep a reference to it.
/// </summary>
public class JoystickPlacer : MonoBehaviour
{
}
