using UnityEngine;

/// <summary>
/// The on-screen joystick's touch input; the debug overlays switch it off while they are open.
/// </summary>
public class JoystickHandler : MonoBehaviour
{
}
