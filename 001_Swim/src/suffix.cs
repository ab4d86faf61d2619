/// <summary>
/// Store product-id suffixes of the shop offers and gem packs; a product id is the shop prefix plus one of
/// these names.
/// </summary>
public enum suffix
{
    spe_off_s,
    spe_off_m,
    spe_off_l,
    spe_off_xl,
    spe_off_xxl,
    spe_off_xxxl,
    wel_off_1,
    wel_off_3,
    ext_off_4,
    ext_off_11,
    cards_off_01,
    cards_off_2,
    cards_off_3,
    // The base's building-upgrade offer: BaseController shows it until this id is among the
    // verified purchases.
    ext_off_5,
    // The shop's gem packs, bought with their Purchaser buttons; each grants the items of its
    // product data (Config/ShopProducts/<suffix>).
    small_hc,
    medium_hc,
    large_hc,
    huge_hc,
    collosal_hc
}
