using UnityEngine;

/// <summary>
/// Helpers on GameObject.
/// </summary>
public static class GameObjectExtensions
{
    /// <summary>
    /// Puts the object and everything under it on the layer.
    /// </summary>
    public static void SetLayerRecursively(this GameObject gameObject, int layer)
    {
        gameObject.layer = layer;
        foreach (Transform child in gameObject.transform)
        {
            child.gameObject.SetLayerRecursively(layer);
        }
    }
}
