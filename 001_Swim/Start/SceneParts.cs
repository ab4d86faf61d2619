// The start's scene builders make their objects with these, as a scene file would hold them.
using UnityEngine;

public static class SceneParts
{
    /// <summary>A new object under parent (at the root when parent is null).</summary>
    public static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        if (parent != null)
        {
            child.transform.SetParent(parent.transform, false);
        }
        return child;
    }

    /// <summary>A new UI object under parent, with its RectTransform and the component T.</summary>
    public static T UI<T>(string name, GameObject parent) where T : Component
    {
        GameObject child = Child(name, parent);
        RectTransform rect = child.AddComponent<RectTransform>();
        return typeof(T) == typeof(RectTransform) ? rect as T : child.AddComponent<T>();
    }
}
