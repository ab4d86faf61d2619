using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The texts around an offer's 3D model: the header names the offer.
/// </summary>
public class Shop3DOfferUIHandler : MonoBehaviour
{
    public Text HeaderText;

    public void SetDisplayedOffer(ShopOffer displayedOffer)
    {
        HeaderText.text = Localizer.text(displayedOffer.Name);
    }
}
