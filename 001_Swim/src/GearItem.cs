using UnityEngine;

/// <summary>
/// A gear item that a skill slot deploys: a grenade, a minefield, an air strike, homing missiles, a drone. It lands
/// on the nearest hostile within throwRange of its owner, else where the owner stands. Activated, its parts go to
/// work for the owner: its exploder, and its player-spawned helpers (the item itself or its children, which come
/// back each time it is used). When its duration ends it is put back.
/// </summary>
public class GearItem : Activatable
{
	public float throwRange;

	public override Vector3[] getSpawnPosition()
	{
		Vector3 position = _owner.transform.position;
		GameObject target = throwRange > 0f ? LevelInfo.Instance.findClosestPriorityAdjusted(position, false, HealthType.TYPE_HOSTILE, throwRange) : null;
		return new Vector3[] { target != null ? target.transform.position : position };
	}

	public override void setOwner(GameObject owner)
	{
		base.setOwner(owner);
		foreach (PlayerSpawned part in gameObject.GetComponentsInChildren<PlayerSpawned>(true))
		{
			part.owner = owner;
		}
	}

	public override void activate(float end)
	{
		base.activate(end);
		foreach (Transform part in transform)
		{
			part.position = transform.position;
			part.gameObject.SetActive(true);
		}
		SelfExploder exploder = GetComponent<SelfExploder>();
		if (exploder != null)
		{
			exploder.assignOwner(_owner);
		}
	}

	public override void deactivate()
	{
		gameObject.SetActive(false);
	}
}
