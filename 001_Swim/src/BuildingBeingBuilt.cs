/*
 * Serializable snapshot of a building in progress: its level, name, type and remaining time as a
 * long.
 */
using System;
using GlobalAction;

[Serializable]
public struct BuildingBeingBuilt
{
	public int Level;
	public string Name;
	public BaseBuildingType BuildingType;
	public long TimeLeft;
}
