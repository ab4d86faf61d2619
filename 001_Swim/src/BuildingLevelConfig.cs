/*
 * Serializable record pairing a building level with the minimum player level it needs.
 */
using UnityEngine;

[System.Serializable]
public struct BuildingLevelConfig
{
	public int Level;

	[Tooltip("0 means no checking")]
	public int MinimumPlayerLevel;
}
