/*
 * Serializable record pairing a level number with its coin drop bonus value.
 */
using UnityEngine;

[System.Serializable]
public struct BaseBuildingConfigCoinDropBonusParams
{
	public int Level;

	public float CoinDropBonus;
}
