using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shop's special offer tile: shows the offer ShopOffersManager chooses for the special slot
/// and its time left (one day from SpecialOfferTimestamp); when the day is over the offer expires
/// and the next one is shown. A tap opens the offer popup.
/// </summary>
public class ShopSpecialOfferTileHandler : MonoBehaviour
{
    public Text HeaderText;
    public Text TimeLeftText;
    public ShopOfferPopupHandler OfferPopup;

    private ShopOffer displayedOffer;
    // The period the shown offer belongs to; a purchase elsewhere starts a new one.
    private long displayedOfferTimestamp;

    protected virtual void OnEnable()
    {
        ChangeDisplayedOffer(true);
    }

    protected virtual void Update()
    {
        long timeLeft = 86400 - (Utils.getSystemTimestamp() - GameData.Instance.SpecialOfferTimestamp);
        if (timeLeft <= 0)
        {
            ChangeDisplayedOffer(true);
        }
        else if (displayedOfferTimestamp != GameData.Instance.SpecialOfferTimestamp)
        {
            ChangeDisplayedOffer(false);
        }

        TimeLeftText.text = string.Format(Localizer.text("ENDS_IN"), Utils.timeInSecondsToHMS(86400 - (Utils.getSystemTimestamp() - GameData.Instance.SpecialOfferTimestamp)));
    }

    /// <summary>
    /// Shows the offer chosen now; with discardOldOffers, offers whose time is over expire first.
    /// </summary>
    public void ChangeDisplayedOffer(bool discardOldOffers)
    {
        if (discardOldOffers)
        {
            ShopOffersManager.Instance.DiscardOldShopOffers();
        }

        displayedOffer = ShopOffersManager.Instance.GenerateSpecialOffer();
        displayedOfferTimestamp = GameData.Instance.SpecialOfferTimestamp;
        HeaderText.text = Localizer.text(displayedOffer.Name);
    }

    public void TileClicked()
    {
        OfferPopup.SetDisplayedOffer(displayedOffer);
        OfferPopup.MainObject.SetActive(true);
    }
}
