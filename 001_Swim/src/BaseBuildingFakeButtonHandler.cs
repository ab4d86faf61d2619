/*
 * Forwards a click to the activity handler of the slot at AssignedSlotId, as if that slot had been
 * tapped.
 */
using UnityEngine;

public class BaseBuildingFakeButtonHandler : MonoBehaviour {

    public BaseController BaseControllerRef;

    /// <summary>
    /// Must hold a valid slot index before FakeButtonClick runs.
    /// </summary>
    public int AssignedSlotId = -1;

    public void FakeButtonClick() {
        BaseControllerRef.SlotList[AssignedSlotId].Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>().AddressTapOnSlot();
    }
}
