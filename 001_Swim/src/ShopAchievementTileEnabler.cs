/*
 * On enable, shows the achievement tile with the stored offer, or hides it when no offer is stored
 * or the stored one was already seen, clearing that stale entry.
 */
using UnityEngine;

public class ShopAchievementTileEnabler : MonoBehaviour
{
    public ShopAchievementOfferTileHandler ShopAchievementTile;

    public void OnEnable()
    {
        string offerName = GameData.Instance.CurrentlyDisplayedAchievementOffer;
        if (GameData.Instance.GetSeenSpecialOfferIds().Contains(offerName))
        {
            GameData.Instance.CurrentlyDisplayedAchievementOffer = string.Empty;
            offerName = string.Empty;
        }

        if (string.IsNullOrEmpty(offerName))
        {
            ShopAchievementTile.Hide();
        }
        else
        {
            ShopAchievementTile.Show(offerName);
        }
    }
}
