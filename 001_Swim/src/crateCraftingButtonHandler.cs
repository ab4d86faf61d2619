/*
 * Keeps the base menu crafting button hidden until the tutorial has been seen, polling once per
 * second. After that it updates the button label every second. The label shows the remaining
 * crafting time while a slot is crafting, otherwise a claim label if a claim slot exists,
 * otherwise a craft label.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CrateCraftingButtonHandler : MonoBehaviour 
{
	public      BaseController  BaseControllerRef;
	public GameObject CraftingButton;
	public Text CraftingStateTextRef;

	private WaitForSeconds WFS = CoroutineUtils.General.WaitFor1000Ms;
	
	private void Start()
	{
		if (BaseControllerRef.GetTutorialSeen() == false) 
        {
			CraftingButton.SetActive (false);
			StartCoroutine (TutorialEndRoutine ());
		}else{
			CraftingButton.SetActive (true);
			StartCoroutine (UpdateRoutine ());
		}
	}

	private IEnumerator TutorialEndRoutine()
	{
		while (BaseControllerRef.GetTutorialSeen () == false)
			yield return WFS;
		CraftingButton.SetActive (true);
		StartCoroutine (UpdateRoutine ());
	}
	
	private IEnumerator UpdateRoutine()
	{
		// The label is set as soon as the routine starts, then again every second.
		UpdateButtonText ();
		while( true )
        {
            UpdateButtonText();
            yield return WFS;
		}
	}

	private void UpdateButtonText()
	{
		long Tmp = BaseControllerRef.GetCrateCraftingEndTime () - Utils.getSystemTimestamp ();
		// An index of -1 means no slot. For example, crafting slot 0 with 90 s left shows the
		// timer. If that time has run out and the claim index is 1, the claim label appears
		// instead.
		if (BaseControllerRef.GetCrateCraftingSlotIndex () > -1 && Tmp > 0) 
		{
			CraftingStateTextRef.text = Utils.timeInSecondsToDHMS (Tmp, 3, true);
		} else if (BaseControllerRef.GetCrateClaimSlotIndex () > -1) {
			CraftingStateTextRef.text = Localizer.text("BASEMENU_SHORT_CLAIM");
		} else {
			CraftingStateTextRef.text = Localizer.text("BASEMENU_SHORT_CRAFT");
		}
	}
}
