/*
 * Shows the single 3D preview child named after the hint id, or after the enemy type when the
 * mission is a boss fight.
 */
using UnityEngine;

public class Hints3DPreview : MonoBehaviour
{
    public Transform ObjectsParent;

    public void SetMission(BossFightConfig bossFightConfig, string hintId)
    {
        if (bossFightConfig != null)
        {
            hintId = bossFightConfig.EnemyType.ToString();
        }

        for (int i = 0; i < ObjectsParent.childCount; i++)
        {
            Transform child = ObjectsParent.GetChild(i);
            // Every child whose name doesn't match is hidden, so an id with no matching child
            // leaves all of them hidden.
            child.gameObject.SetActive(child.name.Equals(hintId));
        }
    }
}
