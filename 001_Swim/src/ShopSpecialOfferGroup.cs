/*
 * One price tier: its store suffix, minimum summed item value in cents and the offers that
 * qualify.
 */
using System.Collections.Generic;

public class ShopSpecialOfferGroup
{
    public string TransactionIdSuffix;
    public int ThresholdValue;
    public List<ShopOffer> AvailableSpecialOffers = new List<ShopOffer>();
}
