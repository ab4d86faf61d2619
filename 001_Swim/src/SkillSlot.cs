/*
 * Runs one item-skill button. init reads a SkillSpecs and the owner's skill data to derive the
 * cooldown, duration, delay and how many uses may be outstanding. activated checks the player and
 * finds a drop position, then spawns the item from a pool, optionally dropping it from the sky
 * under a beacon. Update turns the recorded uses into cooldown fill, countdown text, a
 * remaining-uses count and button interactivity. Each use with a duration adds a SkillInstance
 * stamped with the use time, which Update removes once the cooldown has passed. The static
 * isAnyItemActive flag, set by blocking items, stops every slot from activating, and Start clears
 * it. init must run before Update, which reads the instance list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillSlot : MonoBehaviour
{
	public int skillIndex = -1;
	public GameObject cooldownBase = null;
	public Image cooldownImage = null;
	public Image iconImage = null;
	public GameObject instanceCountBase = null;
	public Image instanceCountFill = null;
	public Text instanceCountText = null;
    public Text cooldownText = null;
    public SkillIds id;
    public HealthHandler playerHealthHandler;


    /// <summary>
    /// Countdown gap shown between uses of a multi-use item while uses remain: 3 seconds.
    /// </summary>
    private float _durationBetweenUsages = 3f;
    /// <summary>
    /// Last whole-second value written to cooldownText; the text is reassigned only when this
    /// changes.
    /// </summary>
    private int _previousTimeDisplayed = -1;

    private SoundIds _useSoundId;
	private GameObject _skillOwner = null;
	private float _cooldownTime;
	private float _skillDuration;
	private float _skillDelay;
	private int _maxInstanceCount;
	private float _timestamp;
	private List<SkillInstance> _instances;
	private float _targetFillAmount;
	private Button _button;
	private bool _buttonInteractable;
	private int _currentInstanceCount;
	/// <summary>
	/// Shared by all slots: once a blocking item sets it, activated returns early on every slot
	/// until it is cleared.
	/// </summary>
	public static bool isAnyItemActive = false;
	private int mask;
	private PlayerSkillsData _skillsData;
	private PioneerSkills skills;
	private bool isGhost;

	#region MonoBehaviorMethods
	void Start()
	{
		_button = GetComponent<Button>();
		_buttonInteractable = true;
		isAnyItemActive = false;
		// Physics mask for drop checks covering every layer except the two named ones. With them
		// at layers 8 and 9, 1<<8 | 1<<9 = 768, and ~768 keeps all the other bits.
		mask = (1 << LayerMask.NameToLayer("ONLY ENEMY COLLIDER")) | (1 << LayerMask.NameToLayer("ColliderPlayerOnly"));
		mask = ~mask;
		// Ghost slots skip the voice and warp sounds in activated and in the drop coroutines.
		isGhost = GetComponent<GhostHandler>() != null;
	}

	void Update() {
		float progress = 1f;

        var currentTimeDisplayed = _previousTimeDisplayed;

		// Progress depends on the slot type. A single-use item measures from _timestamp over
		// _cooldownTime. A multi-use item with every use outstanding measures from the oldest
		// instance, and a partly used one from the newest over _durationBetweenUsages. With a
		// cooldown of 10 and the last use 4 s ago, progress is 0.4 and the text shows (int)6 = 6.
		if (_maxInstanceCount == 1)
		{
			progress = (Time.time - _timestamp) / _cooldownTime;
			if (progress > 1) {
				progress = 1;
			}

            currentTimeDisplayed = (int)(_cooldownTime - (Time.time - _timestamp));
		}
		else if (_instances.Count == _maxInstanceCount)
		{
            progress = (Time.time - _instances[0].timestamp) / _cooldownTime;

            currentTimeDisplayed = (int)(_cooldownTime - (Time.time - _instances[0].timestamp));
        }
		else if (_instances.Count > 0)
		{
            progress = (Time.time - _instances[_instances.Count - 1].timestamp) / _durationBetweenUsages;

            currentTimeDisplayed = (int)(_durationBetweenUsages - (Time.time - _instances[_instances.Count - 1].timestamp));
        }

        if (_previousTimeDisplayed != currentTimeDisplayed)
        {
            if (cooldownText)
            {
                cooldownText.text = currentTimeDisplayed.ToString();
            }
            _previousTimeDisplayed = currentTimeDisplayed;
        }

		// Clamped again because the multi-use branches don't clamp their own result.
		if (progress > 1) {
			progress = 1;
		}

		if (cooldownImage) {
			cooldownImage.fillAmount = progress;
		}

		// The overlay shows while progress is below 1, and activated refuses to fire while it is
		// active.
		if (cooldownBase) {
			if (progress >= 1) {
				if (cooldownBase.activeSelf) {
					cooldownBase.SetActive(false);
				}
			}
			else if (!cooldownBase.activeSelf) {
				cooldownBase.SetActive(true);
			}
		}

		// Walks backwards so RemoveAt doesn't shift entries still to be checked. An expired use
		// frees one count. The next instance, now at index i, gets tempStamp = now and ownCooldown
		// = its remaining time: with a cooldown of 10 and that use made 3 s before now,
		// ownCooldown = 10 - 3 = 7.
		for (int i = _instances.Count - 1; i >= 0; --i) {
			if (Time.time - _instances[i].timestamp > _cooldownTime) {
				updateInstanceCount(-1);
				_instances.RemoveAt(i);
				if (_instances.Count > i) {
					_instances[i].tempStamp = Time.time;
					_instances[i].ownCooldown = _cooldownTime - (_instances[i].tempStamp - _instances[i].timestamp);
				}
			}
		}

		// The fill follows the oldest instance: against its own remaining time once a predecessor
		// expired (tempStamp set), otherwise against the full cooldown. It is full when nothing is
		// outstanding.
		if (instanceCountFill) {
			if (_instances.Count > 0)
			{
				if (_instances[0].tempStamp != -1)
				{
					_targetFillAmount = (Time.time - _instances[0].tempStamp) / _instances[0].ownCooldown;
				}
				else
				{
					_targetFillAmount = (Time.time - _instances[0].timestamp) / _cooldownTime;
				}
				instanceCountFill.fillAmount = _targetFillAmount;
			}
			else
			{
				instanceCountFill.fillAmount = 1f;
			}
		}

		// Enabled only when setButtonInteractable allows it and not every use is outstanding.
		if (_button) {
			if (_buttonInteractable) {
				if (_instances.Count == _maxInstanceCount) {
					_button.interactable = false;
				}
				else {
					_button.interactable = true;
				}
			}
			else {
				_button.interactable = false;
			}
		}
	}
	#endregion

	public float getCooldownTime() {
		return _cooldownTime;
	}

	/// <summary>
	/// Compares only _timestamp, the most recent activation.
	/// </summary>
	public bool isInCooldown() {
		return (Time.time - _timestamp < _cooldownTime);
	}

	public void resetCooldown() {
		if (_instances != null) {
			_instances.Clear();
		}
		// Putting _timestamp far in the past makes progress exceed 1 and isInCooldown false, so
		// the slot is ready at once.
		_timestamp = -10000f;
	}

	public void setButtonInteractable(bool interactable) {
		_buttonInteractable = interactable;
	}
	
	public void DecreeseSkillsCooldown(float multiplicationValue) {
		// Multiplies the current value, so repeated calls compound; 0.8 turns 10 s into 8 s.
		this._cooldownTime *= multiplicationValue;
	}

	/// <summary>
	/// With null specs it only refreshes the count text. The cooldown starts from the specs and
	/// then shrinks by the class's passive item-cooldown percentage: the owner's own value if they
	/// have that skill, otherwise the skill's base value for the upgrade. A factor of 20 gives 1 -
	/// 20/100 = 0.8, so 10 s becomes 8 s. Ends with resetCooldown, so a re-init clears outstanding
	/// uses.
	/// </summary>
	public void init(SkillSpecs specs, GameObject skillOwner) {
		if (specs != null) {
			_skillsData = skillOwner.GetComponent<PlayerSkillsData>();
			if (skills == null) {
				skills = GameData.Instance.getSkills();
			}

			_skillOwner = skillOwner;
			_cooldownTime = specs.getCooldown(_skillsData);
			_skillDuration = specs.duration;
			SkillUpgradeType itemDurationIncUpg = GameData.Instance.getSkills().DurationIncreaseUpgrade;
			// The duration upgrade value replaces the specs duration rather than adding to it.
			if (specs.skill.HasUpgradeType(itemDurationIncUpg)) {
				_skillDuration = specs.skill.GetSkillValue(itemDurationIncUpg);
			}
			float decreaseItemsCooldownFactor = 0;
			Skill playerSkill = _skillsData.GetPlayerClassSkill();
			Skill decreaseItemsCooldownSkill =  null;
			switch (playerSkill.LimitedToClass) {
				case EPlayerClassType.PLAYER_CLASS_STANDARD:
					decreaseItemsCooldownSkill = skills.PassiveDecreaseItemsCooldownStandard;
					break;
				case EPlayerClassType.PLAYER_CLASS_LIGHT:
					decreaseItemsCooldownSkill = skills.PassiveDecreaseItemsCooldownLight;
					break;
				case EPlayerClassType.PLAYER_CLASS_HEAVY:
					decreaseItemsCooldownSkill = skills.PassiveDecreaseItemsCooldownHeavy;
					break;
			}
			if (_skillsData.HaveSkill(decreaseItemsCooldownSkill.Id)) {
				decreaseItemsCooldownFactor = _skillsData.getSkillValue(decreaseItemsCooldownSkill.Id);
			} else {
				decreaseItemsCooldownFactor = decreaseItemsCooldownSkill.GetSkillValue(GameData.Instance.getSkills().DecreaseItemsCooldownUpgrade);
			}
			float skillMultiplier = 1f - decreaseItemsCooldownFactor / 100f;
			_cooldownTime = _cooldownTime * skillMultiplier;
			_skillDelay = specs.activationTime;
			_maxInstanceCount = specs.getMaxInstanceCount();
			_instances = new List<SkillInstance>();

			// The remaining-uses badge shows only for items that allow more than one outstanding
			// use.
			if (instanceCountBase != null) {
				if (_maxInstanceCount == 1) {
					instanceCountBase.SetActive(false);
				}
				else {
					instanceCountBase.SetActive(true);
				}
			}

			if (iconImage != null) {
				iconImage.sprite = specs.skill.Icon;
			}
			id = specs.id;
			_useSoundId = specs.useSound;
			resetCooldown();
		}
		updateInstanceCount(0);
	}
    
	public void setSkillDelay(float delay) {
		_skillDelay = delay;
	}

	private void updateInstanceCount(int amount) {
		// Clamped at zero. The text shows uses left: max 3 with 1 outstanding shows 2.
		_currentInstanceCount += amount;
		if (_currentInstanceCount < 0) {
			_currentInstanceCount = 0;
		}

		if (instanceCountText) {
			instanceCountText.text = string.Empty + (_maxInstanceCount - _currentInstanceCount);
		}
	}

	public int getInstanceCount() {
		return _currentInstanceCount;
	}

	public void activated() {
		// Bails out if a blocking item is active, the cooldown overlay is showing, or the player
		// is dead or inactive. The pooled item is kept inactive here, and its settings decide
		// blocking, spawn positions and whether it drops from orbit.
		if (isAnyItemActive) {
			return;
		}

		if (cooldownBase != null && cooldownBase.activeSelf)
		{
			return;
		}

		if (playerHealthHandler.isDead() || !playerHealthHandler.gameObject.activeInHierarchy)
		{
			return;
		}

		var item = ListConfig<SkillSpecs, SkillIds>.getFromPool(id);
		item.SetActive(false);

        Activatable script = item.GetComponent<Activatable>();
		script.setOwner(_skillOwner);
		if (script.isBlockingOtherActivations()) {
			isAnyItemActive = true;
		}

		//compute the position to drop the skill at, in case it's droppable
		var positions = script.getSpawnPosition();
		Vector3? dropPosition = null;
		if (script.dropFromOrbit)
		{
			//raycast all positions until a valid one is found (ie not over an obstacle)
			for (int i = 0; !dropPosition.HasValue && i < positions.Length; i++)
			{
				// The sphere of radius 0.5 starts 3 units above the candidate and travels 5 down,
				// covering from 3 above to 2 below the point.
				RaycastHit[] hits = Physics.SphereCastAll(new Ray(positions[i] + Vector3.up * 3f, Vector3.down), 0.5f, 5f, mask);
				int terrainPlaneLayer = LayerMask.NameToLayer("TerrainPlane");
				dropPosition = positions[i];
				for (int j = 0; j < hits.Length; j++)
				{
					//if we hit something else than the layer TerrainPlane, then the position is not valid and we need to raycast another one
					if (hits[j].collider.gameObject.layer != terrainPlaneLayer)
					{
						dropPosition = null;
						break;
					}
				}
			}
		}
		else if (positions.Length > 0)
		{
			// Items not dropped from orbit take the first spawn position without any check.
			dropPosition = positions[0];
		}

		//no valid position was found, so we can't drop this skill
		if (!dropPosition.HasValue)
		{
			return;
		}

		// Timestamp and count are recorded only after a valid position exists, so an activation
		// with no position leaves the cooldown untouched.
		_timestamp = Time.time;
		updateInstanceCount(1);

        AudioManager.Instance.playSoundAttenuatedForMulti(_useSoundId, transform);

        if (script.dropFromOrbit)
		{
			//spawn beacon
			var itemBeacon = ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_ITEM_BEACON);
			itemBeacon.transform.position = dropPosition.Value;
			// The beacon marks the landing point for the activation delay.
			itemBeacon.GetComponent<ItemBeacon>().init(_skillDelay);
		}

		SkillInstance newInstance = new SkillInstance();
		// Only items with a positive duration enter _instances, and so count toward the cooldown
		// and max-use checks in Update; others still pass a record to the drop coroutine.
		if (_skillDuration > 0) {
			newInstance.isDead = false;
			newInstance.timestamp = Time.time;
			_instances.Add(newInstance);
		}

        StartCoroutine(handleDropItem(_skillDelay, script.dropFromOrbit, dropPosition.Value, newInstance)); //drop after skill delay

		// Usage is recorded only for slots given a non-negative skillIndex.
		if (skillIndex >= 0) {
			GameData.Instance.recordItemUsed(skillIndex);
		}

		if (!isGhost) {
			AudioManager.Instance.playSound(SoundIds.SOUND_VOICE_DEPLOYING);
		}
	}

	private IEnumerator onDropComplete(float delay, Activatable item, Vector3 position, SkillInstance inst) {
		// WaitForSeconds runs on scaled time. When no item is passed, on the path for items not
		// dropped from orbit, a fresh pooled object is fetched and owned here.
		yield return new WaitForSeconds(delay);
		if (item == null) {
			var skillObject = ListConfig<SkillSpecs, SkillIds>.getFromPool(id);

			item = skillObject.GetComponent<Activatable>();
			item.setOwner(_skillOwner);
			inst.skillObject = skillObject;
		}

		if (item.resetOnDropComplete)
		{
			IResetable[] resetables = item.GetComponentsInChildren<IResetable>();
			for (int i = 0; i < resetables.Length; i++)
			{
				resetables[i].reset();
			}
		}

		//drop activatable
		item.gameObject.transform.position = position;
		item.gameObject.SetActive(true);
		float endTime = -1f;
		// An end time of -1 is passed when the item has no duration; otherwise it is now plus
		// _skillDuration.
		if (_skillDuration > 0) {
			endTime = Time.time + _skillDuration;
		}
		item.activate(endTime);

		//a spotlight is displayed if this is a dropped activatable
		LineRenderer lr = item.GetComponent<LineRenderer>();
		if (lr && item.dropFromOrbit) {
			// On landing the LineRenderer is switched off.
			lr.enabled = false;
			if (!isGhost)
			{
				AudioManager.Instance.playSound(SoundIds.SOUND_PIONEER_WARP_PART2);
			}
		}
	}

	private IEnumerator handleDropItem(float delay, bool isDropped, Vector3 position, SkillInstance inst) {
		//wait until it drops
		yield return new WaitForSeconds(delay);

		if (isDropped) {

            var skillObject = ListConfig<SkillSpecs, SkillIds>.getFromPool(id);

            Activatable script = skillObject.GetComponent<Activatable>();
			inst.skillObject = skillObject;
			script.setOwner(_skillOwner);

			//move it from the sky to destination
			float dropDuration = 0.5f;
			script.gameObject.SetActive(true);
			script.gameObject.transform.position = position + Vector3.up * 100;
			iTween.MoveTo(script.gameObject, position, dropDuration);
			//then finalize it
			StartCoroutine(onDropComplete(dropDuration, script, position, inst));

			if (!isGhost) {
				AudioManager.Instance.playSound(SoundIds.SOUND_PIONEER_WARP_PART1);
			}
		}
		else {
			StartCoroutine(onDropComplete(0, null, position, inst));
		}
	}
}
