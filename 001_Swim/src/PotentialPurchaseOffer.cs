/// <summary>
/// The offer a buy button was pressed for: the store product id being bought and the offer whose
/// items that purchase is for.
/// </summary>
public class PotentialPurchaseOffer
{
    public string Id;
    public ShopOffer Offer;
}
