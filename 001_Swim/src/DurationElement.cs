using UnityEngine;

/// <summary>A timer shown over a character while an effect lasts.</summary>
public class DurationElement : MonoBehaviour
{
}
