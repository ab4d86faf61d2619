/*
 * Serializable per-level record holding damage and HP boost values and a visual tier number.
 */
using UnityEngine;

[System.Serializable]
public struct BaseBuildingConfigRobotWorkshopParams
{
	public int Level;

	public float DamageBoost;

	public float HPBoost;

	public int VisualTier;
}
