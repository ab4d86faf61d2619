using System;
using UnityEngine;

// TEMPORARY, for the lead to drop: ShopOfferPopupHandler.cs (first commit, the shop's) is not in
// the build yet, and BaseController.cs names it in a field. This stands in only so the base
// compiles until the shop brings the real file in; remove this file then.
public class ShopOfferPopupHandler : MonoBehaviour
{
    public GameObject MainObject;

    public void SetDisplayedOffer(ShopOffer shopOffer)
    {
        throw new NotImplementedException("shop: ShopOfferPopupHandler.cs is not in the build yet");
    }
}
