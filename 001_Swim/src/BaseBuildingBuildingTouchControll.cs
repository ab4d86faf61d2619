/*
 * Turns a click or tap on a placed building into activation of its base slot. Activation happens
 * only in game mode, when a parent slot with a building is assigned, a slot handler is set,
 * tutorial tap lock is off and the pointer is not over UI.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BaseBuildingBuildingTouchControll : MonoBehaviour
{
    private BaseController BaseController;
    private BaseSlotActivityHandler SlotActivityHandler;
    /// <summary>
    /// Stays -1 until SetParentSlotId is called, and while it is -1 taps are ignored.
    /// </summary>
    public int ParentSlotId = -1;

    public void SetParentSlotId(int ParentSlotIndex)
    {
        ParentSlotId = ParentSlotIndex;
    }

    public void SetSlotActivityHandler(BaseSlotActivityHandler SlotHandler)
    {
        SlotActivityHandler = SlotHandler;
    }

    public void OnMouseUpAsButton()
    {
        // Found by object name on the first tap and cached afterwards.
        if(BaseController == null)
            BaseController = GameObject.Find("BaseController").GetComponent<BaseController>();


        if (BaseController.ControllerMode == BaseControllerMode.MODE_GAME && ParentSlotId > -1 && BaseController.SlotList[ParentSlotId].BuildingType != BaseBuildingType.BUILDING_NONE && SlotActivityHandler != null && !BaseController.GetIsTutorialTapLocked())
        {
            bool InputClicked = false;
            // Check for both controlls
            if (Input.touchCount == 1)
            {
                InputClicked = !EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
            }
            else if (Input.touchCount == 0)
            {
                InputClicked = !EventSystem.current.IsPointerOverGameObject();
            }

            if(InputClicked)
            {
                // call for slot activation
                SlotActivityHandler.SetSlotActiveFromBuilding();
            }
        }
    }
}
