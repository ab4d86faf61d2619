/*
 * Builds collectible object pools at most once per pool id. Start requests the three coin pools,
 * and PoolInit maps each id to its own created flag. PoolInitialization checks and sets that flag,
 * so repeat requests add nothing.
 */
using UnityEngine;

public class CollectibleSourcesPoolHandler : MonoBehaviour {

	private bool IsSmallCoinPoolCreated;
	private bool IsMediumCoinPoolCreated;
	private bool IsLargeCoinPoolCreated;
	private bool IsGemPoolCreated;

	void Start()
	{
		PoolInit (PoolIds.POOLED_COLLECTIBLE_COIN_SMALL);
		PoolInit (PoolIds.POOLED_COLLECTIBLE_COIN_MEDIUM);
		PoolInit (PoolIds.POOLED_COLLECTIBLE_COIN_LARGE);
	}

	public void PoolInit(PoolIds ObjectPoolId)
	{
		
		// Ids without a case here are ignored. The gem pool is built only when a caller passes its
		// id, since Start does not request it.
		switch (ObjectPoolId)
		{
		case PoolIds.POOLED_COLLECTIBLE_COIN_SMALL:
			PoolInitialization(ref IsSmallCoinPoolCreated, ObjectPoolId);
			break;
		case PoolIds.POOLED_COLLECTIBLE_COIN_MEDIUM:
			PoolInitialization(ref IsMediumCoinPoolCreated, ObjectPoolId);
			break;
		case PoolIds.POOLED_COLLECTIBLE_COIN_LARGE:
			PoolInitialization(ref IsLargeCoinPoolCreated, ObjectPoolId);
			break;
		case PoolIds.POOLED_COLLECTIBLE_GEM:
			PoolInitialization(ref IsGemPoolCreated, ObjectPoolId);
			break;
		}
	}
	/// <summary>
	/// The flag is passed by ref, so setting it here marks the caller's own field.
	/// </summary>
	private void PoolInitialization(ref bool IsPoolCreated, PoolIds ObjectPoolId)
	{
		if (!IsPoolCreated)
		{
			PoolSpecs tempSpecs = ListConfig<PoolSpecs, PoolIds>.getSpecs(ObjectPoolId);
			// Sets poolSize to initialPoolSize before the elements are added.
			tempSpecs.poolSize = tempSpecs.initialPoolSize;
			ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(tempSpecs);
			IsPoolCreated = true;
		}
	}
}
