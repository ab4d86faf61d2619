using UnityEngine;

/// <summary>
/// A gear item that a skill slot deploys: a grenade, a minefield, an air strike, homing missiles, a drone. It lands
/// on the nearest hostile within throwRange of its owner, else where the owner stands; one dropped from orbit lands
/// beside that body. Activated, its parts go to work for the owner: its exploder, and its player-spawned helpers (the
/// item itself or its children, which come back each time it is used). When its duration ends it is put back.
/// </summary>
public class GearItem : Activatable
{
	public float throwRange;

	// How far from the body aimed at a drop from orbit comes down: the slot's sweep (radius 0.5) takes a spot only with
	// nothing but ground under it, and the widest body, the Rhino, reaches 1.8 from its centre.
	const float DropClearance = 2.5f;

	public override Vector3[] getSpawnPosition()
	{
		Vector3 position = _owner.transform.position;
		GameObject target = throwRange > 0f ? LevelInfo.Instance.findClosestPriorityAdjusted(position, false, HealthType.TYPE_HOSTILE, throwRange) : null;
		Vector3 spot = target != null ? target.transform.position : position;
		if (!dropFromOrbit)
		{
			return new Vector3[] { spot };
		}
		// A drop from orbit is offered the spots around the body aimed at, the first clear one taken; its blast still
		// reaches that body.
		Vector3[] spots = new Vector3[8];
		for (int i = 0; i < spots.Length; i++)
		{
			spots[i] = spot + Quaternion.Euler(0f, i * 45f, 0f) * Vector3.forward * DropClearance;
		}
		return spots;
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
		// Its helpers go with it, so that they work only while it is used.
		foreach (Transform part in transform)
		{
			part.gameObject.SetActive(false);
		}
		gameObject.SetActive(false);
	}
}
