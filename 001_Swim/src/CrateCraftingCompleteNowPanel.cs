/*
 * Shows a panel that lets the player finish the current crate crafting early by paying gems. On
 * enable it reads the crate slot list from a SWRVE resource attribute. For the slot BaseController
 * reports as crafting, it fills in the icon, name, remaining time and gem price. It then refreshes
 * the text and price every 250 ms until the end time passes. Paying spends the gems, sends
 * analytics, claims the crafting slot and starts crafting the slot given to
 * SetCrateToCraftNextIndex, which stays 0 until that setter is called.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CrateCraftingCompleteNowPanel : MonoBehaviour 
{
	public      BaseController  BaseController;
	public BaseBuildingCrateCraftingPopupHandler BaseBuildingCrateCraftingPopupHandlerRef;
	public RawImage CrateIcon;
	public Text CrateName;
	public Text MainText;
	public Text ButtonText;
	public Text AmountText;
	public Button Button;

	int CrateToCraftNextIndex;
	int Amount;
	bool FirstInitDone;
	string CurrentCrateName;

	/// <summary>
	/// One wait object, reused by every iteration of the refresh loop.
	/// </summary>
	private WaitForSeconds WFS = CoroutineUtils.General.WaitFor250Ms;
	
	public void SetCrateToCraftNextIndex(int NewCrateToCraftNextIndex)
    {
		CrateToCraftNextIndex = NewCrateToCraftNextIndex;
	}
	
	/// <summary>
	/// A null texture hides the icon instead of showing an empty image. A missing CrateIcon
	/// reference skips the call entirely.
	/// </summary>
	public void SetCrateIcon(RenderTexture RT)
	{
		if (CrateIcon != null)
		{
			if( RT != null )
			{
				CrateIcon.texture = RT;
				CrateIcon.gameObject.SetActive (true);
			}else{
				CrateIcon.gameObject.SetActive (false);
			}
		}
	}
	
	public void SetName(string Name)
	{
        CrateName.text = Name.ToUpper ();
	}
	
	public void SetAmount(int InAmount)
	{
        Amount = InAmount;
        AmountText.text = Amount.ToString ();
	}
	
	public void SetMainText(string InText)
	{
		if (MainText != null) 
		{
			MainText.text = InText; 
		}
	}
	
	public void SetButtonText(string InText)
	{
		if (ButtonText != null) 
		{
			ButtonText.text = InText; 
		}
	}
	
	public void SetButtonState(bool StateToSet)
	{
		if (Button != null) 
		{
			Button.interactable = StateToSet; 
		}
	}

	public void PerformCompleteNow()
	{
		// The price is recomputed from the seconds left at the moment of payment: end time minus
		// now, cast to int, then converted by BaseController.
		int GemsPrice = BaseController.GetCraftingHCAmountFromSeconds ((int)(BaseController.GetCrateCraftingEndTime () - Utils.getSystemTimestamp ()));
		GameData.Instance.spendGems(GemsPrice);
		SWRVE.EventBuilder Event = new SWRVE.EventBuilder ();
		// The analytics item is the chest name from the config of the slot that is currently
		// crafting.
		Event.AddParam ("item", BaseBuildingCrateCraftingPopupHandlerRef.CrateSlots[BaseController.GetCrateCraftingSlotIndex()].GetChestConfig().ChestName);
		Event.AddParam ("currency", "HC");
		Event.AddParam ("amount", GemsPrice );
		Event.AddParam ("user_level", GameData.Instance.getPlayerLevel());
		SWRVE.SendEvent ("base.craftskip", Event );
		SWRVE.SendUserAttributes(false);
		SWRVE.SendPurchase("Base_CraftSkipTimegate", "HC", GemsPrice, 1);
		BaseController.GemsAmountDecreesedFX ();
		BaseController.GemsAmountTextUpdate ();

        AndroidBackButtonManager.Instance.SetAndroidBackButton(null);

        // The current slot is claimed before the next slot starts, and player data is saved only
        // after both steps.
        BaseBuildingCrateCraftingPopupHandlerRef.CrateSlots [BaseController.GetCrateCraftingSlotIndex()].ClaimClicked ();
		BaseBuildingCrateCraftingPopupHandlerRef.CrateSlots [CrateToCraftNextIndex].StartCrafting ();

		GameData.Instance.savePlayerData ();
		ClosePanel ();
	}
	
	public void CompleteForHcButtonPressed()
	{
		// Uses the same remaining-seconds price as PerformCompleteNow. If the player has too few
		// gems, the gems shop opens instead and nothing is spent.
		if (GameData.Instance.getGems () >= (BaseController.GetCraftingHCAmountFromSeconds ((int)(BaseController.GetCrateCraftingEndTime () - Utils.getSystemTimestamp ())))) 
		{
			PerformCompleteNow();
		} 
		else 
		{
			BaseController.SetGemsShopBackgroundFullBlack();
			BaseController.ShowGemsShop(2);
		}
	}
	
	public void OnEnable()
	{
		FirstInitDone = false;
        
		// While the panel is open, the Android back button closes it; ClosePanel clears this
		// handler again.
		AndroidBackButtonManager.Instance.SetAndroidBackButton(ClosePanel);

		string[] Split;
		
		// Each entry is colon-separated, and its first field is the chest key looked up in
		// ChestsConfig.
		string[] Crates = SWRVE.GetResourceAttributeArray<string>("BaseBuilding","CratePanelSlots",new[]{""});
		if (Crates.Length > 0) 
		{
			bool CurrentCrateFound = false;
			// The loop is bounded by the shorter of the config list and the slot array. If the
			// crafting slot index is -1 or lies beyond either length, no entry matches and the
			// panel closes.
			for (int i = 0; i < Mathf.Min (Crates.Length, BaseBuildingCrateCraftingPopupHandlerRef.CrateSlots.Length); i++)
			{
				if (i == BaseController.GetCrateCraftingSlotIndex ()) 
				{
					CurrentCrateFound = true;
					Split = Crates [i].Split (':');
					SetCrateIcon (BaseBuildingCrateCraftingPopupHandlerRef.CrateSlots [i].ChestCamera.targetTexture);
					TokenCurrencyChest Chest = ChestsConfig.Instance.GetChest (Split [0]);
					CurrentCrateName = Localizer.text (Chest.ChestName);
					SetName (CurrentCrateName);
					// The literal \N in the localized template becomes a newline, then the crate
					// name and remaining time are formatted in.
					SetMainText (string.Format (Localizer.text ("CRATE_CRAFTING_PROGRESS").Replace ("\\N","\n"), CurrentCrateName, Utils.timeInSecondsToDHMS (BaseController.GetCrateCraftingEndTime () - Utils.getSystemTimestamp (), 3, true)));
					SetAmount(BaseController.GetCraftingHCAmountFromSeconds((int)(BaseController.GetCrateCraftingEndTime () - Utils.getSystemTimestamp ())));
					break;
				}
			}
			if (CurrentCrateFound == true) 
			{
				// Deactivating the object in ClosePanel stops this coroutine under Unity, and the
				// next OnEnable starts a fresh one.
				StartCoroutine (UpdatePanelContents ());
			} 
			else 
			{
				ClosePanel ();
			}
		} 
		else 
		{
			ClosePanel ();	
		}
	}
	
	private IEnumerator UpdatePanelContents()
	{
		while( true )
		{
			// The loop exits only once the end time is no longer ahead of now. At that point the
			// panel closes, since there is nothing left to skip.
			if (BaseController.GetCrateCraftingEndTime () > Utils.getSystemTimestamp ()) 
			{
				SetMainText (string.Format (Localizer.text ("CRATE_CRAFTING_PROGRESS").Replace ("\\N","\n"), CurrentCrateName, Utils.timeInSecondsToDHMS (BaseController.GetCrateCraftingEndTime () - Utils.getSystemTimestamp (), 3, true)));
				SetAmount(BaseController.GetCraftingHCAmountFromSeconds((int)(BaseController.GetCrateCraftingEndTime () - Utils.getSystemTimestamp ())));
				yield return WFS;
			} 
			else 
			{
				ClosePanel ();
				yield break;
			}
		}
	}

	public void ClosePanel()
	{
		AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
		gameObject.SetActive (false);
	}
}
