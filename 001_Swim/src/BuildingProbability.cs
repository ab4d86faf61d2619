/*
 * Serializable data linking a slot id and building type to a probability.
 */
using System;
using UnityEngine;

[Serializable]
public struct BuildingProbability
{
	public int SlotId;
	public BaseBuildingType BuildingType;
	public float Probability;
}
