using UnityEngine;

/// <summary>
/// The on-screen joystick's touch input; the debug overlays switch it off while they are open.
/// A held touch (or the mouse button) walks the player the way it is dragged from where it went down; release stops.
/// </summary>
public class JoystickHandler : MonoBehaviour
{
    // Screen pixels a touch is dragged before the player walks.
    public float deadZone = 10f;

    private Vector3? _origin;

    void Update()
    {
        bool held = Input.touchCount > 0 || Input.GetMouseButton(0);
        if (!held && _origin == null)
        {
            return;
        }
        TapToMove mover = LevelController.Instance.player.GetComponent<TapToMove>();
        if (!held)
        {
            _origin = null;
            mover.stop(true);
            return;
        }
        Vector3 position = Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
        if (_origin == null)
        {
            _origin = position;
        }
        Vector3 drag = position - _origin.Value;
        if (drag.magnitude >= deadZone)
        {
            mover.setTarget(mover.transform.position + new Vector3(drag.x, 0f, drag.y).normalized);
        }
    }
}
