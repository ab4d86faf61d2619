/*
 * Serializable record of a prefab path, a building type, and Vector3 position, rotation and scale
 * values.
 */
using UnityEngine;

[System.Serializable]
public struct BaseDetails3dRandomBuilding
{
	public string PrefabPath;
    
	public BaseBuildingType BuildingType;

	public Vector3 Position;

	public Vector3 Rotation;

	public Vector3 Scale;
}
