using UnityEngine;

/// <summary>Drops a collectible with dropChance when its object dies.</summary>
public class CollectibleSource : MonoBehaviour
{
    public float dropChance;
}
