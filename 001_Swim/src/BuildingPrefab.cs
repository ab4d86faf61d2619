/*
 * Serializable prefab settings for one building type: a path plus position, rotation and scale
 * override vectors, given separately for level 1 and level 2.
 */
using System;
using UnityEngine;

[System.Serializable]
public struct BuildingPrefab
{
	public BaseBuildingType BuildingType;

	public string BuildingPrefabLevel1Path;
	public Vector3 BuildingPrefabLevel1PositionOverride;
	public Vector3 BuildingPrefabLevel1RotationOverride;
	public Vector3 BuildingPrefabLevel1ScaleOverride;

	public string BuildingPrefabLevel2Path;
	public Vector3 BuildingPrefabLevel2PositionOverride;
	public Vector3 BuildingPrefabLevel2RotationOverride;
	public Vector3 BuildingPrefabLevel2ScaleOverride;
}
