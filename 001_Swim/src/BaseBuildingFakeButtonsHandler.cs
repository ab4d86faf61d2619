using UnityEngine;
using UnityEngine.UI;

public class BaseBuildingFakeButtonsHandler : MonoBehaviour
{
    /// <summary>
    /// Public fields are serialized by Unity, so they're assigned in the Inspector.
    /// </summary>
    public BaseController BaseControllerRef;
    public Button[] FakeButtons;

    // Update is called once per frame
    void Update()
    {
    }
}
