/*
 * Serializable data pairing a level with a float strength value.
 */
using System;
using UnityEngine;

[Serializable]
public struct BuildingAttackConfig
{
	public int Level;
	public float Strength;
}
