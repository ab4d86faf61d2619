/*
 * Serializable record pairing a level with its crafting time decrease factor amount.
 */
using UnityEngine;

[System.Serializable]
public struct BuildingCraftConfig
{
	public int Level;

	public float CraftingTimeDecreseFactorAmount;
}
