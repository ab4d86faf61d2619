/*
 * Bursts a projectile into frags when it touches terrain. On entering a trigger on the
 * TerrainPlane layer or on a LevelPiece, it first makes sure the frag and ground explosion pools
 * exist. It then fires NumberOfFrags pooled bullets in an even ring, plays a blow-up sound and
 * places a pooled explosion at its own position.
 */
using UnityEngine;

public class FragBulletHandler : MonoBehaviour
{
	public int NumberOfFrags;
	public int FragsSpeed;
	public PoolIds FragId;
	public float FragDamage;
	public float SpawnDistance;
	private float scaledFragDamage;

	protected virtual void OnTriggerEnter(Collider otherCollider)
	{
		int layerMask = LayerMask.NameToLayer("TerrainPlane");
		if (otherCollider.gameObject.layer == layerMask || otherCollider.GetComponent<LevelPiece>() != null)
		{
			PoolSpecs pool = ListConfig<PoolSpecs, PoolIds>.getSpecs(FragId);
			// Creates the pool at its initial size when it does not exist yet, so the getFromPool
			// calls in spawnBullets have objects to hand out.
			if(!ListConfig<PoolSpecs, PoolIds>.PoolExists(pool))
			{
				pool.poolSize = pool.initialPoolSize;
				ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(pool);
			}

			spawnBullets();

			AudioManager.Instance.playSound(SoundIds.SOUND_ULTRA_BOSS_SINGLETOMULTI_BLOWUP);

			PoolSpecs pool2 = ListConfig<PoolSpecs, PoolIds>.getSpecs(PoolIds.POOLED_GROUND_EXPLOSION);
			if(!ListConfig<PoolSpecs, PoolIds>.PoolExists(pool2))
			{
				pool2.poolSize = pool2.initialPoolSize;
				ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(pool2);
			}
			GameObject explosion = ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_GROUND_EXPLOSION);
	
			explosion.transform.localPosition = Vector3.zero;
			explosion.transform.position = transform.position;
		}
	}

	private void spawnBullets()
	{
		// Frag damage is scaled by the current difficulty multiplier once per burst, and every
		// frag gets the same value.
		scaledFragDamage = FragDamage * GameData.Instance.getDamageDifficultyMultiplier();
		for (int i = 0; i < NumberOfFrags; i++)
		{
			GameObject bullet = ListConfig<PoolSpecs, PoolIds>.getFromPool(FragId);
			BulletHandler bulletHandler = bullet.GetComponent<BulletHandler>();

			// Spreads frags evenly around the Y axis, starting at the projectile's forward
			// direction: 4 frags give 0, 90, 180 and 270 degrees. With zero frags the loop does
			// not run, so there is no division by zero.
			float angle = i * 360.0f / NumberOfFrags;
			Vector3 ofsfsetVector = Quaternion.Euler(0, angle, 0) * transform.forward;
			// The target is one unit out along the frag's direction, at height 0.5, the same
			// height as the spawn point.
			Vector3 localTarget = transform.position + ofsfsetVector;
			localTarget.y = 0.5f;

			// Each frag starts SpawnDistance away from the centre along its own direction.
			Vector3 spawnPosition = transform.position + ((ofsfsetVector.normalized) * SpawnDistance);
			spawnPosition.y = 0.5f;
			bullet.transform.position = spawnPosition;
			bulletHandler.init(FragsSpeed, 0, scaledFragDamage, DamageType.TYPE_NORMAL, null);

			MovementHandler movementHandler = bullet.GetComponent<MovementHandler>();
			if (movementHandler)
			{
				movementHandler.setTarget(localTarget);
			}
		}
	}
}
