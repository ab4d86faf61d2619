using UnityEngine;

/// <summary>
/// A transform's local position, Euler rotation and scale, set in the Inspector.
/// </summary>
[System.Serializable]
public class PositionRotationAndScale
{
	public Vector3 Position;
	public Vector3 Rotation;
	public Vector3 Scale = Vector3.one;
}
