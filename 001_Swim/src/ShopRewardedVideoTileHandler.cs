using UnityEngine;

/// <summary>
/// A shop tile that gives currencyAmount gems (IsFreeGems) or coins for free once every
/// FreeCurrencyInterval seconds, and otherwise for a rewarded video; each shop's subclass says in
/// ClaimButtonClicked how the claim is paid out there. TileFade covers the tile while it cannot be
/// claimed. Timestamps are seconds (Utils.getSystemTimestamp).
/// </summary>
public abstract class ShopRewardedVideoTileHandler : MonoBehaviour
{
	public GameObject TileFade;
	public bool IsFreeGems;
	public int currencyAmount;
	public long FreeCurrencyInterval;

	// The claim times are kept in the saved base, so they hold across visits and restarts.
	protected long freeCurrencyClaimTimestamp { get { return GameData.Instance.GetBaseBuilderData().FreeCurrencyClaimTimestamp; } set { GameData.Instance.GetBaseBuilderData().FreeCurrencyClaimTimestamp = value; } }
	protected long rewardedVideoWatchTimestamp { get { return GameData.Instance.GetBaseBuilderData().RewardedVideoWatchTimestamp; } set { GameData.Instance.GetBaseBuilderData().RewardedVideoWatchTimestamp = value; } }
	protected int claimFreeRewardCount;

	public abstract void ClaimButtonClicked();
}
