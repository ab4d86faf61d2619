/*
 * A shop tile that trades gems for crystals at a rate taken from ShopItem, which SWRVE can
 * override. It plays currency effects on both sides of the trade and updates the base HUD when a
 * BaseController is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseShopCrystalsForGemsTileHandler : MonoBehaviour {

	//References to components
	public ShopItem ShopItem;
	public Text CrystalsText;
	public Text GemsText;
	public Text NameText;
	public BaseController BaseController;
	public BaseShpPanelSnapHandler ShopSnapHandler;
	public BaseCurrencyEffectsHandler GemsCurrencyEffectsHandler;
	public BaseCurrencyEffectsHandler CrystalsCurrencyEffectsHandler;

	public string SwrvePurchaseItemName;

	//Current exchange rate
	private int GemsCost = 0;
	private int CrystalsAmount = 0;

	//Public funcs
	protected virtual void Start () {
		GemsCost = ShopItem.GemsCost;
		CrystalsAmount = ShopItem.CrystalsAmount;

		//Exchange rate overwrite
		int[] ExchangeRate = SWRVE.GetResourceAttributeArray<int> ("BaseBuilding", ShopItem.Name, new int[]{0});
		if(ExchangeRate.Length == 2){
			CrystalsAmount = ExchangeRate [0];
			GemsCost = ExchangeRate [1];
		}
		CrystalsText.text = "" + CrystalsAmount;
		GemsText.text = "" + GemsCost;

		NameText.text = ShopItem.GetLocalizedName ();
	}

	public void ExchangeCurrency(){
		// With enough gems, it spends them, adds crystals, saves, reports the purchase, plays the
		// effects and completes the trophy. Otherwise it plays the shortage effect and snaps the
		// shop to the gems section (2).
		if (GameData.Instance.getGems () >= GemsCost) {
			GameData.Instance.spendGems (GemsCost);
			GameData.Instance.addCrystals (CrystalsAmount, "Exchange");
			GameData.Instance.savePlayerData ();
			SWRVE.SendUserAttributes (false);
			SWRVE.SendPurchase (SwrvePurchaseItemName, "HC", GemsCost, 1);

			CrystalsCurrencyEffectsHandler.CurrencyAmountIncreased ();
			GemsCurrencyEffectsHandler.CurrencyAmountDecreased ();

			//Animations
			if (BaseController != null) {
				BaseController.GemsAmountDecreesedFX ();
				BaseController.CrystalsAmountIncreasedFX ();
				BaseController.ResourceAmountTextUpdate ();
				BaseController.GemsAmountTextUpdate ();
			}

			//Update trophy progress
			TrophiesManager.SetTrophyProgressToCompleted (GameData.Instance.getTrophies().ExchangeGemsForCoins);
		} else {
			//Show unsuccess particles
			GemsCurrencyEffectsHandler.NotEnoughCurrency ();

			ShopSnapHandler.SnapTo (2);
		}
	}
}
