/*
 * A Unity popup that sells a welcome coin offer on a 24-hour countdown. Start waits until the shop
 * is initialized, then initialize starts polling for the localized price and records the offer's
 * start time if none is stored. Update measures elapsed time from that stamp and hides the popup
 * once it runs out. Purchaser events show and hide a fade overlay, and PurchaseCompleted grants
 * the items or falls back to a connection check. The offer type decides which timestamp, product
 * id suffix and seen flag are used.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Each value selects a timestamp field, a product id suffix ("wel_off_1" or "wel_off_3") and a
/// seen flag.
/// </summary>
public enum WelcomeOfferType {WelcomeOffer1 = 1, WelcomeOffer3 = 2}

public class WelcomeOfferPopupHandler : MonoBehaviour
{
	public WelcomeOfferType TypeOfWelcomeOffer = WelcomeOfferType.WelcomeOffer1;

	public ShopItem CoinsPackItem;

	public Text CoinsAmountText, 
				TimeRemainingText;

	public GameObject MainObject;

	public Text BuyNowForText;

	public Purchaser ActivePurchaser;

	public ShopSpecialOfferTileHandler SpecialOfferTile;
	public ShopCustomOfferTileHandler CustomOfferTile;


	private ShopOffer displayedOffer;


	private PotentialPurchaseOffer potentialPurchaseOffer;

	/// <summary>
	/// initialize runs at once if the shop is ready, otherwise once on InitializationCompleted,
	/// where it unsubscribes itself; both completion and failure hide the fade.
	/// </summary>
	protected virtual void Start ()
	{
		CoinsAmountText.text = CoinsPackItem.CoinsAmount.ToString ();

		if (ShopManager.Instance.IsShopInitialized)
		{
			initialize ();
		}
		
		else
		{
			ShopManager.Instance.InitializationCompleted += initialize;
		}

		ActivePurchaser.onPurchaseStarted.AddListener(activateFade);
		ActivePurchaser.onPurchaseComplete.AddListener((Product product) => {deactivateFade();});
		ActivePurchaser.onPurchaseFailed.AddListener((Product product, PurchaseFailureReason reason) => {deactivateFade();});

	}

	private void activateFade()
	{
		// The fade is touched only when a FadeManager instance exists.
		if (FadeManager.Instance)
		{
			FadeManager.Instance.Fade.SetActive (true);
		}
	}

	private void deactivateFade()
	{
		if (FadeManager.Instance)
		{
			FadeManager.Instance.Fade.SetActive (false);
		}
	}
		
	private void initialize ()
	{
		StartCoroutine (UpdateSpecialOfferCost ());

		// The timestamp is written only while it is still 0, so a stamp already set keeps counting
		// from its first value.
		if ((TypeOfWelcomeOffer == WelcomeOfferType.WelcomeOffer1) && (GameData.Instance.SpecialOfferTimestamp == 0))
		{
			GameData.Instance.SpecialOfferTimestamp = Utils.getSystemTimestamp ();
		}

		else if ((TypeOfWelcomeOffer == WelcomeOfferType.WelcomeOffer3) && (GameData.Instance.CustomOfferTimestamp == 0))
		{
			GameData.Instance.CustomOfferTimestamp = Utils.getSystemTimestamp ();
		}

		ShopManager.Instance.InitializationCompleted -= initialize;
	}

	protected virtual void OnEnable () 
	{
		// pop the object in an animation on enable
		iTween.ScaleFrom (gameObject, iTween.Hash ("easeType", iTween.EaseType.spring, "scale", new Vector3(2.5f, 2.5f, 2.5f), "time", 0.25f, 
			"islocal", true, "movetopath", false));

				StartCoroutine (UpdateSpecialOfferCost ());
		// Registering ClosePopup here lets the Android back button close the popup while it is
		// shown.
		AndroidBackButtonManager.Instance.SetAndroidBackButton(ClosePopup);
	}

	private IEnumerator UpdateSpecialOfferCost ()
	{
		string productIdSuffix = string.Empty;

		if (TypeOfWelcomeOffer == WelcomeOfferType.WelcomeOffer1)
		{
			productIdSuffix = "wel_off_1";
		}


		else if (TypeOfWelcomeOffer == WelcomeOfferType.WelcomeOffer3)
		{
			productIdSuffix = "wel_off_3";
		}

		string offerCost = string.Empty;


		// Up to six tries, 0.5 real seconds apart (about 3 seconds), unaffected by timeScale.
		for (int i = 0; i < 6; i++)
		{
			offerCost = ShopManager.Instance.GetLocalizedPriceString (productIdSuffix, ActivePurchaser);

			// "0", an empty string or the plain buy text mean no real price yet; if all six tries
			// get one, the label keeps the generic buy text.
			if ((offerCost == "0") || (offerCost == string.Empty) || (offerCost == Localizer.text ("BUY_BUTTON")))
			{
				BuyNowForText.text = string.Format (Localizer.text ("BUY_BUTTON"));
				yield return new WaitForSecondsRealtime(0.5f);
			}

			else
			{
				BuyNowForText.text = string.Format (Localizer.text ("BUY_NOW_FOR"), offerCost);
				break;
			}
		}
	}

	public void ButtonBuyClicked ()
	{
		potentialPurchaseOffer = new PotentialPurchaseOffer 
		{
			Id = ActivePurchaser.ProductID, 
			Offer = displayedOffer
		};
	}

	public void ClosePopup ()
	{
		AndroidBackButtonManager.Instance.SetAndroidBackButton(null);

		// When the purchaser is not ready, the popup stays open and is not marked as seen.
		if (ActivePurchaser.IsPurchaserReady)
		{
			FadeManager.Instance.Fade.SetActive (false);
			MainObject.SetActive (false);

			if (TypeOfWelcomeOffer == WelcomeOfferType.WelcomeOffer1)
			{
				GameData.Instance.SawWelcomeOfferPopup1 = true;
			}

			else if (TypeOfWelcomeOffer == WelcomeOfferType.WelcomeOffer3)
			{
				GameData.Instance.SawWelcomeOfferPopup3 = true;
			}
		}
	}

	protected virtual void Update ()
	{
		if(ShopManager.Instance.IsShopInitialized)
		{
			long currentOfferTimestamp = 0;

			if (TypeOfWelcomeOffer == WelcomeOfferType.WelcomeOffer1)
			{
        		currentOfferTimestamp = Utils.getSystemTimestamp () - GameData.Instance.SpecialOfferTimestamp;
			}

			else if (TypeOfWelcomeOffer == WelcomeOfferType.WelcomeOffer3)
			{
				currentOfferTimestamp = Utils.getSystemTimestamp () - GameData.Instance.CustomOfferTimestamp;
			}

			// Example: a stamp set 3600 seconds ago leaves 86400 - 3600 = 82800 seconds on the
			// label; zero or less hides the popup.
			long specialOfferTimeLeft = 86400 - currentOfferTimestamp; // 24hrs in secs

			if (specialOfferTimeLeft > 0)
			{
				TimeRemainingText.text = string.Format (Localizer.text ("ENDS_IN"), Utils.timeInSecondsToHMS(specialOfferTimeLeft));
			}

			else
			{
				MainObject.SetActive (false);
			}
		}

	}

	public void PurchaseCompleted () 
	{
		string productIdSuffix = string.Empty;

		if (TypeOfWelcomeOffer == WelcomeOfferType.WelcomeOffer1)
		{
			productIdSuffix = "wel_off_1";
		}


		else if (TypeOfWelcomeOffer == WelcomeOfferType.WelcomeOffer3)
		{
			productIdSuffix = "wel_off_3";
		}

		if (ShopManager.Instance.GetPurchaseArgs () != null)
		{
			// The granted items come from the welcome offer, and the stamp is reset to now.
			ShopManager.Instance.ConsumeItems (ShopManager.Instance.GetPurchaseArgs ().purchasedProduct, ShopOffersManager.Instance.GetWelcomeOffer().ShopItems);
			GameData.Instance.SpecialOfferTimestamp = Utils.getSystemTimestamp();
			GameData.Instance.AddSeenSpecialOfferId (productIdSuffix);

			MainObject.SetActive (false);

			// The special offer tile is updated when it is set; the custom tile only when it is
			// not.
			if (SpecialOfferTile != null)
			{
				SpecialOfferTile.ChangeDisplayedOffer(false);
			}

			else if (CustomOfferTile != null)
			{
				CustomOfferTile.ChangeDisplayedOffer();
			}

		}

		else
		{
			// InformAboutAccountIssue and BreakBuying are passed as the two callbacks to the
			// connection check.
			StartCoroutine (InternetConnectionManager.Instance.checkConnection(InformAboutAccountIssue, ActivePurchaser.BreakBuying));
		}

		GameData.Instance.setAndroidBackButtonAction (null);
	}

	private void InformAboutAccountIssue ()
	{
		ShopManager.Instance.ShowPopupShopIsNotInitialized (ActivePurchaser);
	}
}
