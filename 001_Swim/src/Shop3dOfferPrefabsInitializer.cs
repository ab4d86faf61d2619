using UnityEngine;

/// <summary>
/// On an offer's 3D model: the popup hands it the offer the model stands for. The models are
/// blank placeholders, so there is nothing on them to fill from it.
/// </summary>
public class Shop3dOfferPrefabsInitializer : MonoBehaviour
{
    private ShopOffer offer;

    public void SetOffer(ShopOffer displayedOffer)
    {
        offer = displayedOffer;
    }
}
