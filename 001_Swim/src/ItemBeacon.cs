using System.Collections;
using UnityEngine;

/// <summary>Marks where a dropped item will land.</summary>
public class ItemBeacon : MonoBehaviour
{
    /// <summary>Shows the mark until the item starts to fall, skillDelay seconds from now.</summary>
    public void init(float skillDelay)
    {
        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(hideAfter(skillDelay));
    }

    private IEnumerator hideAfter(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Back to the pool.
        gameObject.SetActive(false);
    }
}
