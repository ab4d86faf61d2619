/*
 * Idly animates the galaxy map spaceship with two endless iTween loops that restart on every
 * enable, and places or hides the ship through ForceSetPosition.
 */
using System.Collections;
using UnityEngine;

public class GalaxySpaceshipUIHandler : MonoBehaviour
{
	public Transform ShipContainer;
	public Transform RotationArm;

	public void ForceSetPosition(Vector3 targetPosition)
	{
		// A zero vector means no position: the object is deactivated, which stops its coroutines,
		// and reactivating it reruns OnEnable.
		bool validPos = !targetPosition.Equals(new Vector3(0, 0, 0));
		gameObject.SetActive(validPos);
		if (validPos)
			transform.position = targetPosition;
	}

	public void SetTargetTransform()
	{
	}

	protected virtual void OnEnable()
	{
		// Rotations are reset so restarted loops don't begin from the angle of an interrupted
		// tween.
		ShipContainer.transform.localRotation = Quaternion.identity;
		RotationArm.transform.localRotation = Quaternion.identity;

		StartCoroutine(rotateShipCoroutine());
		StartCoroutine(rotateArmCoroutine());
	}


	private IEnumerator rotateShipCoroutine()
	{
		while (true)
		{
			// About 80% of cycles tilt the ship to a random angle from -30 to 30 degrees; the rest
			// spin it a full turn in a random direction.
			if (UnityEngine.Random.Range(0f, 1f) > .2f)
			{
				Hashtable hashtable = new Hashtable();
				hashtable.Add("rotation", new Vector3(0, 0, UnityEngine.Random.Range(-30f, 30f)));
				hashtable.Add("time", 2.9f);
				hashtable.Add("islocal", true);
				hashtable.Add("easetype", iTween.EaseType.easeOutBack);
				iTween.RotateTo(ShipContainer.gameObject, hashtable);
			}
			else
			{
				Hashtable hashtable = new Hashtable();
				hashtable.Add("amount", new Vector3(0, 0, Mathf.Sign(UnityEngine.Random.Range(-1f, 1f)) * 360));
				hashtable.Add("time", 2.9f);
				hashtable.Add("islocal", true);
				hashtable.Add("easetype", iTween.EaseType.easeInOutQuad);
				iTween.RotateAdd(ShipContainer.gameObject, hashtable);
			}

			// Each cycle's tween runs 2.9 seconds before this wait ends it.
			yield return CoroutineUtils.General.WaitFor3000Ms;
		}
	}

	private IEnumerator rotateArmCoroutine()
	{
		while (true)
		{
			Hashtable hashtable = new Hashtable();
			// The arm is given a new target between -20 and 5 degrees each cycle.
			hashtable.Add("rotation", new Vector3(0, 0, UnityEngine.Random.Range(-20f, 5f)));
			hashtable.Add("time", 4.9f);
			hashtable.Add("islocal", true);
			hashtable.Add("easetype", iTween.EaseType.easeInOutQuad);
			iTween.RotateTo(RotationArm.gameObject, hashtable);

			yield return CoroutineUtils.General.WaitFor500Ms;
		}
	}
}
