/*
 * Raises OnCollisionStayAction on every physics step while this body touches level geometry that
 * is not floor. The contact must have no HealthHandler, must sit under a LevelPiece, and must not
 * be tagged Bullet. Names in the list are rejected, whether they match exactly or only contain an
 * entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RhinoPreChargeCollisionDetectionHandler : MonoBehaviour {
    public Action OnCollisionStayAction;
    void Start() {
        
    }

    void Update() {
        
    }
    void OnCollisionStay(Collision other) {
        List<string> floorDescendantsNames = new List<string> {
            "glacialis_plane2_mesh", "glacialis_CornerSmall", "glacialis_CornerSmall(Clone)"
        };
        
        HealthHandler enemyHealth = other.gameObject.GetComponent<HealthHandler>();
        // The exact-name check skips listed names. The Contains loop below also catches variants
        // such as "glacialis_plane2_mesh (1)".
        if(enemyHealth == null && other.gameObject.GetComponentInParent<LevelPiece>() != null && !floorDescendantsNames.Contains(other.gameObject.name)
        && !other.gameObject.tag.Equals("Bullet")) {
                // Special case - holes rotations
                if (other.gameObject.name.Contains("glacialis_Wallpiece") || !other.gameObject.tag.Contains("Floor"))
                {
                    foreach (var floorDescendantName in floorDescendantsNames)
                    {
                        if (other.gameObject.name.Contains(floorDescendantName))
                        {
                            return;
                        }
                    }
                    if (OnCollisionStayAction != null)
                    {
                        OnCollisionStayAction();
                    }
                }
        }
    }
}
