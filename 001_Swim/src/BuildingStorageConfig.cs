/*
 * Serializable per-level storage capacity for a given grind resource type.
 */
using UnityEngine;

[System.Serializable]
public struct BuildingStorageConfig
{
	public int Level;

	public BuildingResourceType GrindType;

	public int GrindStorageCapacity;
}
