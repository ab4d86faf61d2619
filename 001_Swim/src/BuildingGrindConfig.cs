/*
 * Serializable per-level grind rate: an amount per a counted number of time units.
 */
using UnityEngine;

[System.Serializable]
public struct BuildingGrindConfig
{
	public int Level;

	public float AmountPerTime;

	public int TimeUnitsAmount;

	public TimeUnit TimeUnit;
}
