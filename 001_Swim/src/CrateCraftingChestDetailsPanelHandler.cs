/*
 * Fills a crate details panel with a resource cost and crafting time, and passes its button
 * presses to a crate slot handler. SetUp must run before any button is pressed, because it stores
 * the slot handler those presses call. Whether that slot's own claim button is active decides if
 * the panel offers a claim or a craft-for-resource action.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrateCraftingChestDetailsPanelHandler : ChestDetailsPanelHandler {

	[Header("CrateCrafting")]
	public bool ShowCraftForResourceButton;
	public GameObject CraftingForResourceButtonWrapper;
	public Button CraftingForResourceButton;
	public Text CraftingTimeTextRef;
	public Text ResourceCostTextRef;
	public GameObject ClaimButtonWrapper;

	private BaseBuildingCrateSlotHandler BaseBuildingCrateSlotHandlerRef;
	private bool SetUpReady;
	private bool canStartCrafting;

	protected override void OnEnable()
	{
		base.OnEnable();
		// Before SetUp has run, SetUpReady is false, so the craft wrapper stays hidden on enable.
		// After SetUp, enabling reapplies the stored crafting permission but does not look at the
		// claim state again.
		CraftingForResourceButtonWrapper.SetActive (ShowCraftForResourceButton && SetUpReady && canStartCrafting);
	}

	public void SetUp(int ResourceCost, string ResourceTime, BaseBuildingCrateSlotHandler CrateSlotHandler, bool inCanStartCrafting)
	{
		ResourceCostTextRef.text = ResourceCost.ToString ();
		CraftingTimeTextRef.text = ResourceTime;
		BaseBuildingCrateSlotHandlerRef = CrateSlotHandler;
		SetUpReady = true;
		canStartCrafting = inCanStartCrafting;
		// An active claim button on the slot means the crate is ready to claim, so the panel shows
		// only the claim wrapper.
		if (BaseBuildingCrateSlotHandlerRef.ClaimButton.activeInHierarchy == true) 
		{
			ClaimButtonWrapper.SetActive (true);
			CraftingForResourceButtonWrapper.SetActive (false);
		} 
		else 
		{
			CraftingForResourceButtonWrapper.SetActive (ShowCraftForResourceButton && canStartCrafting);
			ClaimButtonWrapper.SetActive (false);
		}
	}

	public void StartCraftingClicked()
	{
		ClosePanel();
		// The panel closes first. The same claim check then decides what this button does, so it
		// acts correctly whichever wrapper SetUp showed.
		if (BaseBuildingCrateSlotHandlerRef.ClaimButton.activeInHierarchy == true) 
		{
			BaseBuildingCrateSlotHandlerRef.ClaimClicked ();
		} 
		else 
		{
			BaseBuildingCrateSlotHandlerRef.StartCrafting ();
		}
	}

	public void ClaimClicked()
	{
		ClosePanel ();
		BaseBuildingCrateSlotHandlerRef.ClaimClicked ();
	}
}
