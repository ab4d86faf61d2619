using UnityEngine;

/// <summary>
/// A colour kept in an asset, so several components share one value.
/// </summary>
public class ScriptableObjectColorVariable : ScriptableObject
{
	public Color Value = Color.white;
}
