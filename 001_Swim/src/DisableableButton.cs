using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button that can be switched between usable and disabled.
/// </summary>
public class DisableableButton : MonoBehaviour
{
    public void SetState(bool state)
    {
        GetComponent<Button>().interactable = state;
    }
}
