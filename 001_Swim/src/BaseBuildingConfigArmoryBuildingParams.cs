/*
 * Serializable per-level record holding XP and HP boost values and a visual tier number.
 */
using UnityEngine;

[System.Serializable]
public struct BaseBuildingConfigArmoryBuildingParams
{
	public int Level;

	public float XPBoost;

	public float HPBoost;

	public int VisualTier;
}
