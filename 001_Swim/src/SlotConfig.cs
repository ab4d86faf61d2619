using UnityEngine;

/// <summary>
/// Layout of one base slot. An AbsolutePosition of (-1000, -1000, -1000) places the slot at the
/// base centre plus BaseCenterOffset and PositionOffset instead.
/// </summary>
[System.Serializable]
public struct SlotConfig
{
	public bool Enabled;

	public int Tier;

	public BaseSlotType Type;

	public Vector3 AbsolutePosition;

	public Vector3 BaseCenterOffset;

	public Vector3 PositionOffset;

	public Vector3 Rotation;

	public Vector3 BuildingRotation;
}
