using UnityEngine;

/// <summary>Drops a collectible with dropChance when its object dies.</summary>
public class CollectibleSource : MonoBehaviour
{
    public float dropChance;
    // The pooled collectible dropped (one of the pools of CollectibleSourcesPoolHandler).
    public PoolIds collectible;

    // A death clears the health's callbacks, so a pooled object registers again each time it comes back.
    void OnEnable()
    {
        GetComponent<HealthHandler>().addOnDeathCallback(drop);
    }

    private void drop()
    {
        if (Random.value >= dropChance)
        {
            return;
        }
        GameObject item = ListConfig<PoolSpecs, PoolIds>.getFromPool(collectible);
        if (item != null)
        {
            // Reset, or a copy picked up before would come back still drawn to its last collector.
            item.GetComponent<CollectibleHandler>().reset();
            item.transform.position = transform.position;
        }
    }
}
