/*
 * Shows the building pieces in each slot of BC while this component is enabled, and hides them
 * when it is disabled.
 */
using UnityEngine;

public class BaseInMenuShowHideSlotBuildings : MonoBehaviour
{
    public BaseController BC;

    public void OnEnable()
    {
        ChangeStateOfBuildingsAndSlots(true);
    }

    public void OnDisable()
    {
        ChangeStateOfBuildingsAndSlots(false);
    }

    private void ChangeStateOfBuildingsAndSlots(bool State)
    {
        foreach (var Slot in BC.SlotList)
        {
            foreach (Transform Child in Slot.Object.transform)
            {
                // Tagged children are toggled whole; a child named Buildings keeps its object
                // active and only has its MeshRenderer switched.
                if (Child.gameObject.tag.Equals("BaseBuilding"))
                {
                    Child.gameObject.SetActive(State);
                }
                else if (Child.gameObject.name.Equals("Buildings"))
                {
                    Child.gameObject.GetComponent<MeshRenderer>().enabled = State;
                }
            }
        }
    }
}
