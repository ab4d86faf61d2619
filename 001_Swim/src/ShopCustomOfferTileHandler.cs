using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shop's custom ("Galactic") offer tile: shows the offer ShopOffersManager chooses for the
/// custom slot and its time left (CustomShopOffers/OfferTimeSeconds from CustomOfferTimestamp);
/// when that time is over the offer expires and the next one is shown. A tap opens the offer popup.
/// </summary>
public class ShopCustomOfferTileHandler : MonoBehaviour
{
    public Text HeaderText;
    public Text TimeLeftText;
    public ShopOfferPopupHandler OfferPopup;

    private ShopOffer displayedOffer;
    // The period the shown offer belongs to; an expiry run by the special offer tile starts a new one.
    private long displayedOfferTimestamp;

    protected virtual void OnEnable()
    {
        ShopOffersManager.Instance.DiscardOldShopOffers();
        ChangeDisplayedOffer();
    }

    protected virtual void Update()
    {
        long offerTimeSeconds = SWRVE.GetResourceAttribute<int>("CustomShopOffers", "OfferTimeSeconds", 86400);
        long timeLeft = offerTimeSeconds - (Utils.getSystemTimestamp() - GameData.Instance.CustomOfferTimestamp);
        if (timeLeft <= 0)
        {
            ShopOffersManager.Instance.DiscardOldShopOffers();
            ChangeDisplayedOffer();
        }
        else if (displayedOfferTimestamp != GameData.Instance.CustomOfferTimestamp)
        {
            ChangeDisplayedOffer();
        }

        TimeLeftText.text = string.Format(Localizer.text("ENDS_IN"), Utils.timeInSecondsToHMS(offerTimeSeconds - (Utils.getSystemTimestamp() - GameData.Instance.CustomOfferTimestamp)));
    }

    /// <summary>
    /// Shows the offer chosen now for the custom slot.
    /// </summary>
    public void ChangeDisplayedOffer()
    {
        displayedOffer = ShopOffersManager.Instance.GenerateCustomOffer();
        displayedOfferTimestamp = GameData.Instance.CustomOfferTimestamp;
        HeaderText.text = Localizer.text(displayedOffer.Name);
    }

    public void TileClicked()
    {
        OfferPopup.SetDisplayedOffer(displayedOffer);
        OfferPopup.MainObject.SetActive(true);
    }
}
