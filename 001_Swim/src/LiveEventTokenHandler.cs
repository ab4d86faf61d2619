using UnityEngine;
using UnityEngine.UI;

/// <summary>Shows one kind of card token a live event's chest gives and its chance.</summary>
public class LiveEventTokenHandler : MonoBehaviour
{
    public Text RarityText;
    public Text PercentageText;

    /// <summary>The card rarity's name (its price list's name) and the chance, e.g. "RARE" and "25%".</summary>
    public void SetUp(PriceListIds typeId, int percentage)
    {
        RarityText.text = Localizer.text(ListConfig<PriceListSpecs, PriceListIds>.getSpecs(typeId).name);
        PercentageText.text = percentage + "%";
    }
}
