/*
 * Runs a player-owned helper drone. Roughly once a second it either chases a nearby collectible or
 * hovers around its owner, turns its model to a random right-angle orientation and fires a fan of
 * electric bullets at the nearest hostile within 9 units. The loop lives in checkForCollectibles,
 * started on enable, and Update runs one extra pass of it when collectibles near the drone are
 * picked up. Damage is fixed in Awake from the drone skill and the damage upgrade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AssistantDroneAI : MonoBehaviour {

	private TargetChaseHandler targetChaseHandler;

	public Transform ModelTransform;

	public Skill DroneSkill;

	private float damage;

	private PlayerSpawned playerSpawned;

	void Awake() {
		playerSpawned = GetComponent<PlayerSpawned> ();
		damage = DroneSkill.GetSkillValue(GameData.Instance.getSkills().DamageIncreaseUpgrade);

		if ( GameData.Instance.isLiveEventVersus() ) {
			// In versus live events damage is scaled by a remotely configured multiplier, which
			// defaults to 1.0.
			damage *= SWRVE.GetResourceAttribute( "Gear_AssistantDrone", "DeathmatchDamageMultiplier", 1.0f );
		}

		targetChaseHandler = GetComponent<TargetChaseHandler> ();
	}

	void Update() {
		bool hasClosebyCollectible = CollectibleHandler.CollectCollectiblesCloseToObject(gameObject);

		// When CollectCollectiblesCloseToObject returns true, MoveNext on a fresh iterator runs
		// one loop body up to its first yield right away. That pass retargets, rotates and fires
		// without touching the running coroutine.
		if (hasClosebyCollectible) {
			// Collect fast!
			checkForCollectibles ().MoveNext ();
		}
	}

	void OnEnable() {
		StartCoroutine (checkForCollectibles ());
	}

	private IEnumerator checkForCollectibles() {
		while (true) {
			// Hunt collectibles
			CollectibleHandler targetCollectible = findCollectible();
			GameObject targetEnemy = getPotentialTarget(9.0f);
			// With a collectible the drone closes to 0.5 units. Otherwise it hovers 3 to 4 units
			// from a point up to 5 units off its owner on x and z, re-rolled each pass; with no
			// owner the old target stays.
			if (targetCollectible != null) {
				// Get on z axis with collectible
				targetChaseHandler.minDistance = 0.5f;
				targetChaseHandler.maxDistance = 0.5f;
				targetChaseHandler.setTarget (targetCollectible.gameObject);
			} else {
				targetChaseHandler.minDistance = 3.0f;
				targetChaseHandler.maxDistance = 4.0f;

				Vector3 randomizing = new Vector3 (UnityEngine.Random.Range (-5.0f, 5.0f), 0, UnityEngine.Random.Range (-5.0f, 5.0f));
				GameObject ownerObject = playerSpawned.getOwner ();
				if (ownerObject != null) {
					targetChaseHandler.setTarget (playerSpawned.getOwner ().transform.position + randomizing);
				}
					
			}

			rotateMesh();

			if(targetEnemy) {
				generateElectricDischarge(targetEnemy, 3);
			}

			yield return CoroutineUtils.General.WaitFor1000Ms;
		}
	}

	/// <summary>
	/// Returns the closest active, living hostile within maxDistance other than the owner, or null;
	/// distanceOut shrinks as closer ones are found.
	/// </summary>
	private GameObject getPotentialTarget(float maxDistance) {
		GameObject droneOwner = playerSpawned.getOwner();
		List<ObjectInfo> objectsInArea = LevelInfo.Instance.getObjectsInArea( transform.position, maxDistance );
		GameObject targetOut = null;
		float distanceOut = float.MaxValue;
		for( int i = 0; i < objectsInArea.Count; i++ ) {
			if( objectsInArea[i].healthHandler == null 
				|| objectsInArea[i].healthHandler.type != HealthType.TYPE_HOSTILE 
				|| objectsInArea[i].obj.activeSelf == false
				|| objectsInArea[i].healthHandler.isDead()
				|| objectsInArea[i].obj == droneOwner 
				|| Vector3.Distance(objectsInArea[i].obj.transform.position, this.transform.position) >= distanceOut) {
				continue;
			}
			targetOut = objectsInArea[i].obj;
			distanceOut = Vector3.Distance(objectsInArea[i].obj.transform.position, this.transform.position);
		}

		return targetOut;
	}

	private void rotateMesh() {
		// Integer Range excludes its maximum, so each axis gets 0, 90, 180 or 270 degrees, tweened
		// over one second in local space.
		float nextXRotation = UnityEngine.Random.Range (0, 4) * 90;
		float nextYRotation = UnityEngine.Random.Range (0, 4) * 90;
		float nextZRotation = UnityEngine.Random.Range (0, 4) * 90;

		GameObject theGameObject = ModelTransform.gameObject;

		Hashtable args = new Hashtable ();
		args.Add ("rotation", new Vector3 (nextXRotation, nextYRotation, nextZRotation));
		args.Add ("time", 1.0f);
		args.Add ("islocal", true);
		args.Add ("easeType", iTween.EaseType.easeInOutSine);

		iTween.RotateTo (theGameObject, args);
	}

	/// <summary>
	/// Searches within 5 units of the drone first, then within 12 units of the owner.
	/// </summary>
	private CollectibleHandler findCollectible() {
		CollectibleHandler target = CollectibleHandler.GetCollectibleCloseToLocation(transform.position, 5.0f );
		if (target == null && playerSpawned.getOwner() != null) {
			target = CollectibleHandler.GetCollectibleCloseToLocation (playerSpawned.getOwner ().transform.position, 12.0f);
		}
		return target;
	}

	private void generateElectricDischarge(GameObject target, int count) {
		GameObject ownerObject = playerSpawned.getOwner ();
		float angleBetweenElements = 15;
		float height = 0.7f;
		for( int i = 0; i < count; i++ ) {
			GameObject electric = ListConfig<PoolSpecs, PoolIds>.getFromPool( PoolIds.POOLED_ELECTRIC_BULLET );
			BulletHandler bh = electric.GetComponent<BulletHandler>();
			bh.init( 8.0f, 0.0f, damage, DamageType.TYPE_DEFAULT, ownerObject.GetComponent<AttackHandler>(), 0 );
			bh.overrideSourceType = DroneSkill.Id;
			// Spreads the bullets symmetrically; count 3 with 15 degrees gives -15, 0 and 15.
			float angle = i * angleBetweenElements - ( count - 1 ) * angleBetweenElements * 0.5f;
			Vector3 direction = Quaternion.Euler( 0, angle, 0 ) * ( target.transform.position - this.transform.position );
			// Each bullet starts 0.7 units out along its direction at y 0.5. It flies at the
			// drone-to-target offset rotated by its angle, raised by 0.5.
			Vector3 overshootTarget = this.transform.position + direction + Vector3.up * 0.5f;
			Vector3 bulletSpawnLocation = this.transform.position + direction.normalized * height;
			bulletSpawnLocation.y = 0.5f;
			electric.transform.position = bulletSpawnLocation;
			MovementHandler mh = electric.GetComponent<MovementHandler>();
			if( mh ) {
				mh.setTarget( overshootTarget );
			}
		}
	}
}
