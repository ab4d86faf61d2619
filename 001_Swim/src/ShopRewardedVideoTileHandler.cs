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

	protected long freeCurrencyClaimTimestamp;
	protected long rewardedVideoWatchTimestamp;
	protected int claimFreeRewardCount;

	public abstract void ClaimButtonClicked();
}
