using UnityEngine;

public class RespawnableItem : CollectibleHandler
{
	public float respawnTime = 15.0f;
	public bool isPowerUpItem;
	public string itemSpawnBeaconPrefabPath;

	private Vector3 _initialPosition;
	protected GameObject _itemCollector;

	protected override void Start()
	{
        base.Start();

		//spawn a beacon
		if (itemSpawnBeaconPrefabPath != string.Empty)
		{
			GameObject itemSpawnEntBeacon = Instantiate(Resources.Load(itemSpawnBeaconPrefabPath)) as GameObject;
			itemSpawnEntBeacon.transform.position = transform.position;
		}

        //get initial position
        _initialPosition = transform.position;
    }

	protected override void Update()
	{
		//float
		base.Update();
		// Bobs between heights 0 and 1 with a two-second period, ignoring the spawn height.
		float yOffset = 0.5f + 0.5f * Mathf.Sin(Mathf.PI * Time.time);
		transform.position = new Vector3(transform.position.x, yOffset, transform.position.z);
	}

	protected override void collect()
    {
		//check for drone as item collector
		_itemCollector = _attractedCollider.gameObject;
		AssistantDroneAI assistedDrone = _attractedCollider.GetComponent<AssistantDroneAI>();
		if (assistedDrone)
		{
			// A drone's pickup is applied to its owner, so the owner receives health, cooldowns or
			// boosts.
			_itemCollector = _attractedCollider.GetComponent<PlayerSpawned>().getOwner();
		}

		//allow sound effect for everyone
		if (pickupSoundId != SoundIds.SOUND_NONE)
		{
			AudioManager.Instance.playSoundAttenuatedForMulti(pickupSoundId, transform);
		}

		//deactivate game object
		gameObject.SetActive(false);
        this.reset();

        //reset its position
        transform.position = _initialPosition;

        //activate this item type later on
        LevelController.Instance.activateObject(gameObject, respawnTime);
    }
}
