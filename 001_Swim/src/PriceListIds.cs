/// <summary>
/// Upgrade price lists, one per card rarity.
/// </summary>
public enum PriceListIds
{
    LIST_PRICE_COMMON,
    LIST_PRICE_RARE,
    LIST_PRICE_EPIC,
    LIST_PRICE_GALACTIC
}
