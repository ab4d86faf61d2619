/*
 * Serializable data pairing a level with a float maximum health.
 */
using System;
using UnityEngine;

[Serializable]
public struct BuildingHealthConfig
{
	public int Level;
	public float MaxHealth;
}
