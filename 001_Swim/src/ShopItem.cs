using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One item of a shop offer: the currency or skill cards it grants and what it is worth.
/// </summary>
public class ShopItem : ScriptableObject
{
    public string Name;
    public int CoinsAmount;
    public int GemsAmount;
    public List<string> SkillCards;
    public int ValueInCents;
    public bool IsNonConsumable;
    public string PurchaseSource;
    public bool SendCurrencyGivenEvent;
    // An exchange of gems for crystals: GemsCost gems give CrystalsAmount crystals.
    public int GemsCost;
    public int CrystalsAmount;

    public string GetLocalizedName()
    {
        return Localizer.text(Name);
    }
}
