/*
 * Reports this UI panel being shown or hidden to the scene's BaseController on enable and disable,
 * only while that controller is in MODE_GAME.
 */
using UnityEngine;

public class BaseSetUiVisibilityStateOnEnableDisable : MonoBehaviour
{
    private BaseController BaseBuildingController;

    public void Awake()
    {
        // Looked up once; without a controller, both handlers do nothing.
        BaseBuildingController = FindObjectOfType<BaseController>();
    }

    public void OnEnable()
    {
        if (BaseBuildingController != null && BaseBuildingController.ControllerMode == BaseControllerMode.MODE_GAME)
        {
            BaseBuildingController.SetOnUiPanelIsShownAction(true);
        }
    }

    public void OnDisable()
    {
        if (BaseBuildingController != null && BaseBuildingController.ControllerMode == BaseControllerMode.MODE_GAME)
        {
            BaseBuildingController.SetOnUiPanelIsShownAction(false);
        }
    }
}
