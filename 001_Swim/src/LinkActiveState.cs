/*
 * Keeps every linked object's active state in step with this object: on start they copy its
 * hierarchy state, then follow it on each enable and disable, skipping null entries.
 */
using UnityEngine;

public class LinkActiveState : MonoBehaviour
{
	public GameObject[] linkedObjects;

	private void Start()
	{
		for (int i = 0; i < linkedObjects.Length; i++)
		{
			linkedObjects[i].SetActive(base.gameObject.activeInHierarchy);
		}
	}

	private void OnEnable()
	{
		for (int i = 0; i < linkedObjects.Length; i++)
		{
			if (linkedObjects[i] != null)
			{
				linkedObjects[i].SetActive(true);
			}
		}
	}

	private void OnDisable()
	{
		for (int i = 0; i < linkedObjects.Length; i++)
		{
			if (linkedObjects[i] != null)
			{
				linkedObjects[i].SetActive(false);
			}
		}
	}
}
