/*
 * On hit, deals a fraction of the bullet's damage to random non-friendly objects around the
 * target.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamageSplit : BulletHitReaction
{

    public float radius;
    public float maxTargets;
    [Tooltip("Percentage of the original damage left")]
    public float damagePercentage;

    public override void react(GameObject target)
    {
        BulletHandler bh = gameObject.GetComponent<BulletHandler>();
        // damagePercentage is applied as a fraction: 40 damage with 0.5 gives 20 per target.
        float dmg = bh.damage * damagePercentage;
        DamageType type = bh.getDmgType();
		GameObject owner = bh.getOwner();

		List<ObjectInfo> objects = LevelInfo.Instance.getObjectsInArea(target.transform.position, radius);
        for (int i=0;i<maxTargets && objects.Count>0;i++)
        {
            int ind = Random.Range(0, objects.Count);
            
            // Do not damage any friendlies
            if (objects[ind].healthHandler.type==HealthType.TYPE_FRIENDLY)
            {
                // Friendlies don't use up a target slot. Every pick is removed afterwards, so the
                // loop still ends once the list is empty.
                i--;
            }
            else
            {
				objects [ind].healthHandler.getHit (Vector3.zero, dmg, type, owner, false);
            }
            objects.RemoveAt(ind);
        }
    }
}
