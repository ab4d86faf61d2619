using UnityEngine;

/// <summary>An effect whose size follows the object it plays for.</summary>
public class ScaleableEffect : MonoBehaviour
{
    public void setScale(float scale)
    {
        transform.localScale = Vector3.one * scale;
    }
}
