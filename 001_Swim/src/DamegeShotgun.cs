/*
 * On hit, splits the bullet's damage evenly over the non-friendly objects near the target, with at
 * most maxTargets of them hit.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamegeShotgun : BulletHitReaction
{

    public float radius;
    public float maxTargets;

    public override void react(GameObject target)
    {
        BulletHandler bh = gameObject.GetComponent<BulletHandler>();
        float dmg;
        float divisions;
        DamageType type = bh.getDmgType();
		GameObject owner = bh.getOwner();

		List<ObjectInfo> objects = LevelInfo.Instance.getObjectsInArea(target.transform.position, radius);
		// Friendlies are collected first and removed afterwards, because removing items from
		// objects while a foreach walks it would throw.
		List<ObjectInfo> objectsToRemove = new List<ObjectInfo> ();
		foreach (ObjectInfo o in objects) {
			if (o.healthHandler.type == HealthType.TYPE_FRIENDLY) {
				objectsToRemove.Add (o);
			}
		}
		for (int i=0;i<objectsToRemove.Count && objectsToRemove.Count>0;i++) {
			objects.Remove (objectsToRemove [i]);
		}
        // Example: 30 damage, five candidates and maxTargets 3 gives 10 damage each to the first
        // three in list order, not to random ones.
        if (objects.Count <= maxTargets)
        {
            dmg = bh.damage / objects.Count;
            divisions = objects.Count;
        }
        else
        {
            dmg = bh.damage / maxTargets;
            divisions = maxTargets;
        }
        for (int i=0;i<divisions && objects.Count>0;i++)
        {            
            objects[0].healthHandler.getHit(Vector3.forward * 10, dmg, type, owner);

            objects.RemoveAt(0);
        }
    }
}
