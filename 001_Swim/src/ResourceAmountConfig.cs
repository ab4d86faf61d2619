using UnityEngine;

/// <summary>
/// An amount of one resource, such as the default storage capacity of crystals.
/// </summary>
[System.Serializable]
public struct ResourceAmountConfig
{
	public BuildingResourceType GrindType;

	public int Amount;
}
