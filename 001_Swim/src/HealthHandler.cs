/*
 * Tracks an object's hit points, applies damage and healing through getHit, and handles death. On
 * death it runs registered callbacks, plays sounds and shakes the camera, and with useGenericDeath
 * it also spawns a pooled effect and deactivates the object. Maximum health is healthBase times
 * difficulty, armour skill, multiplayer and custom multipliers. Each frame, Update eases the
 * health bar toward the current ratio, fades the hit tint back to white, triggers the near-death
 * sound and refreshes god mode from a list of keyed, optionally timed entries. isDead only reports
 * death after Start has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HealthHandler : MonoBehaviour, IResetable
{
	/// <summary>
	/// Damage summed since getHit last cleared it for damage text; healing does not add to it.
	/// </summary>
	private float _damageCounter = 0;
	private float _lastShownCounterStamp = 0;
	/// <summary>
	/// Displayed bar fill, eased toward the real health ratio in Update instead of jumping.
	/// </summary>
	private float _healthFillAmount;

	public HealthType type;

	public float healthBase;

	public bool healthScalesWithDifficulty;

	/// <summary>
	/// Overwritten by getInitialHealth in Awake and SetOwner, so an inspector value is not kept.
	/// </summary>
	[Tooltip("This value will be calculated from minDifficultyHealth and maxDifficulty health based on current planet level.")]
	[HideInInspector]
	public int maxHealth;
	public bool healthScalesInMultiplayer = true;
	/// <summary>
	/// Extra factor in getInitialHealth; changing it through SetCustomHealthMultiplier rescales
	/// current health as well.
	/// </summary>
	float customHealthMultiplier = 1f;

	[Tooltip("Must be assigned if displayDamageText or hideBarAtFullHealth is true.")]
	public GameObject healthBarRoot;

	public bool hideHealthBarOnDeath = true;

	[Tooltip("Drag the filled image assigned as the health bar here.")]
	public Image healthbar;

	public float deathEffectScale = 1.0f;

	[Tooltip("If this sound is set, it will be played instead of the default bullet hit sound. !!Setting this to NONE will still play a sound!!")]
	public SoundIds bulletHitSound;
	public SoundIds DeathSound = SoundIds.SOUND_NONE;
	[Tooltip("Will be Used if DeathSound is not used because it's not a boss... and the small version is spawned")]
	public SoundIds SmallDeathSound = SoundIds.SOUND_NONE;
	public SoundIds[] AdditionalDeathSounds;
	public bool AdditionalDeathSoundAreAttenuated = true;

	[Range(0f, 1f)]
	public float NearDeathPercentSoundTrigger;
	public SoundIds NearDeathSound = SoundIds.SOUND_NONE;
	public bool NearDeathPercentSoundLooped;
	/// <summary>
	/// Set when the near-death sound starts, so Update does not replay it; onDeath reads it to stop
	/// a looped sound.
	/// </summary>
	private bool NearDeathPercentSoundTriggerPlayed;

	[Tooltip("healthBarRoot must be assigned for this to work.")]
	public bool displayDamageText;
	[Tooltip("healthBarRoot must be assigned for this to work.")]
	public bool hideBarAtFullHealth;
	[Tooltip("If enabled, HealthHandler will set this object inactive and display deathEffect. If disabled, set this object inactive manually after isDead() returns true.")]
	public bool useGenericDeath;
	public PoolIds deathEffect;
	public float DeathCameraShakeStrength;
	public AttackedCallback attackedCallback;

	[Tooltip("Optional. This transform will be randomly rotated when character is hit.")]
	public Transform hitAnimationBone;
	public float hitRotationAmount;
	public Vector3 hitRotationAxis;

	private StatusEffectHandler _effectHandler;
	private List<SimpleCallback> _onDeathCallbacks;
	/// <summary>
	/// Called with the final damage on each hit that does not kill; kill clears it.
	/// </summary>
	public Action<float> _onHitAction;

	[Tooltip("Set this if force should be applied to the hit body")]
	public Rigidbody affectedBody;
	public Skill healthIncreaseSkill;

	protected float _health;
	protected float _hitRotation;
	private bool _hasStarted = false;

	protected float _hitEffectTimestamp;
	public Color hitColor;
	protected Color _color;

	protected Renderer _renderer;
	protected MaterialPropertyBlock _materialBlock;
	private int _colorId;
	protected bool _godMode;
	/// <summary>
	/// One entry per id; god mode is on while any entry remains.
	/// </summary>
	private List<GodModeTimedElement> _godModeTimedElements = new List<GodModeTimedElement>();

	/// <summary>
	/// Lower bound applied in getHit after damage. While it stays at zero, health can reach zero
	/// and trigger death.
	/// </summary>
	private float _minHealth;
	private float _totalDamageFromGear;
	private float _totalDamage;
	private GameObject _lastAttacker;
	/// <summary>
	/// Unlike _lastAttacker, reset does not clear this one.
	/// </summary>
	private GameObject _lastAttackerNotCleared;
	private string _lastAttackSource;
	public bool isLastDamageFromPlayer;

	protected PlayerSkillsData _skillsData;
	private GameObject _owner;

	/// <summary>
	/// Scales every incoming damage value in getHit, negative ones included; reset sets it back to
	/// 1.
	/// </summary>
	protected float InStunModeHitDamageMultiplier = 1f;
	public float StunModeHitDamageMultiplier
	{
		set
		{
			InStunModeHitDamageMultiplier = value;
		}
		get
		{
			return InStunModeHitDamageMultiplier;
		}
	}

	protected virtual void Awake()
	{
		_owner = gameObject;
		_effectHandler = GetComponent<StatusEffectHandler>();
		_renderer = GetComponentInChildren<Renderer>();
		_colorId = Shader.PropertyToID("_HitColor");
		_color = Color.white;

		_materialBlock = new MaterialPropertyBlock();

		// Skills data must be fetched first, because getInitialHealth reads it for the armour
		// multiplier.
		GetSkillsData();
		maxHealth = getInitialHealth();

		reset();
	}

	/// <summary>
	/// Reads skills data from another object, recomputes maximum health and resets, so current
	/// health returns to full.
	/// </summary>
	public void SetOwner(GameObject inOwner)
	{
		_owner = inOwner;
		GetSkillsData();
		maxHealth = getInitialHealth();
		reset();
	}

	private void GetSkillsData()
	{
		_skillsData = _owner.GetComponent<PlayerSkillsData>();
	}

	protected virtual void Start()
	{
		// Enables isDead; before this, zero health is not treated as death.
		_hasStarted = true;
		if (LevelInfo.Instance != null)
		{
			LevelInfo.Instance.register(gameObject);
		}
	}

	/// <summary>
	/// A callback that is already registered is ignored, so it runs only once per death.
	/// </summary>
	public void addOnDeathCallback(SimpleCallback callback)
	{
		if(_onDeathCallbacks == null)
		{
			_onDeathCallbacks = new List<SimpleCallback>();
		}

		if (_onDeathCallbacks.Contains(callback))
		{
			return;
		}

		_onDeathCallbacks.Add(callback);
	}

	public void removeOnDeathCallback(SimpleCallback callback)
	{
		if (_onDeathCallbacks == null)
		{
			return;
		}

		if (!_onDeathCallbacks.Contains(callback))
		{
			return;
		}

		_onDeathCallbacks.Remove(callback);
	}

	/// <summary>
	/// Scales the maximum and refills health. The cast truncates, so 101 times 1.5 gives 151, not
	/// 152.
	/// </summary>
	public void increaseMaxHealth(float modifier)
	{
		maxHealth = (int)(maxHealth * modifier);
		_health = maxHealth;
	}

	public void setMaxHealth(int health)
	{
		maxHealth = health;
		_health = maxHealth;
	}

	/// <summary>
	/// Multiplies healthBase by the difficulty factor (the live event value or the global one), the
	/// armour skill, multiplayer and custom factors, then rounds. armorMultiplier is the skill
	/// value divided by healthBase, so with a skill present the skill value replaces healthBase.
	/// For example, base 100, skill value 150 and difficulty 1.2 give 100 × 1.2 × 1.5 = 180.
	/// </summary>
	public int getInitialHealth()
	{
		float difficultyMultiplier = 1;

		if (healthScalesWithDifficulty)
		{
			if(GameData.Instance.isLiveEventSession()) {
				difficultyMultiplier = GameData.Instance.getSessionLiveEvent().difficultyHealthMultiplier;
			} else {
				difficultyMultiplier = GameData.Instance.getHealthDifficultyMultiplier();
			}
		}

		float armorMultiplier = 1.0f;

		if (healthIncreaseSkill && _skillsData)
		{
			armorMultiplier = _skillsData.getSkillValue(healthIncreaseSkill.Id, 0, GameData.Instance.getSkills().ArmourIncreaseUpgrade) / healthBase;
		}

		float multiCoopMultiplier = 1.0f;

		if (healthScalesInMultiplayer)
		{
			if(GameData.Instance.isMultiplayerSession())
			{
				// The fetched multiplier has multiplayerEnemyHealthScale passed as its default
				// argument.
				multiCoopMultiplier = SWRVE.GetResourceAttribute<float>("DifficultyBalance", "MultiplayerHealthMultiplier", GameData.Instance.multiplayerEnemyHealthScale);
			}
		}

		return Mathf.RoundToInt(healthBase * difficultyMultiplier * armorMultiplier * multiCoopMultiplier * customHealthMultiplier);
	}

	/// <summary>
	/// Plays the bullet hit sound if its not set to None.
	/// </summary>
	/// <returns><c>true</c> if bullet hit sound was played; otherwise, <c>false</c>.</returns>
	public bool playBulletHitSound()
	{
		if (bulletHitSound != SoundIds.SOUND_NONE)
		{
			AudioManager.Instance.playSoundAttenuatedForMulti(bulletHitSound, transform);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Restores full health, bar and tint, clears damage totals and the last attacker, and resets
	/// the stun multiplier. The god mode list and minimum health are left unchanged.
	/// </summary>
	public virtual void reset()
	{
		_health = maxHealth;
		if (healthbar)
		{
			healthbar.fillAmount = _healthFillAmount = 1.0f;
		}

		if (hideBarAtFullHealth && healthBarRoot)
		{
			healthBarRoot.SetActive(false);
		}

		_damageCounter = 0;
		_totalDamageFromGear = 0;
		_totalDamage = 0;
		_lastAttacker = null;

		if (_renderer != null && _materialBlock != null)
		{
			_color = Color.white;
			_materialBlock.SetColor(_colorId, _color);
			_renderer.SetPropertyBlock (_materialBlock);
		}

		InStunModeHitDamageMultiplier = 1f;
	}

	/// <summary>
	/// Sets health directly, with no clamping, callbacks or death handling.
	/// </summary>
	public void setHealth(float health)
	{
		_health = health;
	}

	public float getHealth()
	{
		return _health;
	}

	public int getMaxHealth()
	{
		return maxHealth;
	}

	/// <summary>
	/// Returns 0 when the maximum is not positive, which avoids a division by zero.
	/// </summary>
	public float getHealthPercentage()
	{
		return getMaxHealth() > 0f ? getHealth() / getMaxHealth() : 0f;
	}

	public void setMinHealth(float minHealth)
	{
		_minHealth = minHealth;
	}

	public float getTotalDamageFromGear()
	{
		return _totalDamageFromGear;
	}

	public float getTotalDamage()
	{
		return _totalDamage;
	}

	public GameObject getLastAttacker()
	{
		return _lastAttacker;
	}

	public GameObject getLastAttackerNotCleared()
	{
		return _lastAttackerNotCleared;
	}

	public string getLastAttackSource()
	{
		return _lastAttackSource;
	}

	/// <summary>
	/// Negative damage raises health. The order of steps matters: the hit flash, god mode and stun
	/// scaling come before health changes, then health is clamped between the minimum and the
	/// maximum. Death handling and trophies run in the same call that brings health to zero. Calls
	/// on an object that is already dead are ignored.
	/// </summary>
	public virtual void getHit(Vector3 force, float damage, DamageType type, GameObject attacker, bool isDamageFromGear = false, string sourceId = "")
	{
		if (isDead())
		{
			return;
		}

		_lastAttacker = attacker;
		_lastAttackerNotCleared = attacker;

		LevelController.Instance.OnEnemyHit(gameObject, attacker);
		isLastDamageFromPlayer = (attacker == LevelController.Instance.player) && !isDamageFromGear;

		// The hit tint and rotation restart at most once every 0.25 seconds, and never for zero
		// damage or poison.
		if (damage > 0f && Time.time - _hitEffectTimestamp > 0.25f && type != DamageType.TYPE_POISON) {
			_color = hitColor;

			_hitRotation = hitRotationAmount;
			_hitEffectTimestamp = Time.time;
		}

		// God mode blocks only non-negative damage, so negative values still heal.
		if(_godMode && damage >= 0)
		{
			damage = 0;
		}

		damage *= InStunModeHitDamageMultiplier;

		if (attackedCallback != null)
		{
			attackedCallback.Invoke(attacker);
		}

		if (type != DamageType.TYPE_HEAL) {
			_damageCounter += damage;
		}

		if (!isDead() && displayDamageText)
		{
			// Once at least one point has built up, or on any heal, the counter is cleared. This
			// happens at most every 0.2 seconds, and only when healthBarRoot is assigned.
			if(_damageCounter >= 1 || type == DamageType.TYPE_HEAL)
			{
				if(Time.time - _lastShownCounterStamp > 0.2f && healthBarRoot)
				{
					_damageCounter = 0;
					_lastShownCounterStamp = Time.time;
				}
			}
		}

		// Example: damage 30 on 20 health with _minHealth 0 gives -10, which is lifted to 0 and
		// then triggers death below.
		_health -= damage;
		if (_health > getMaxHealth())
		{
			_health = getMaxHealth();
		}
		if (_health < _minHealth)
		{
			_health = _minHealth;
		}

		// Totals count only positive damage, after god mode and stun scaling.
		if (damage > 0f)
		{
			_totalDamage += damage;
			if (isDamageFromGear)
			{
				_totalDamageFromGear += damage;
			}
		}

		// getStaggerChance returns 0 here, so staggering needs a subclass override and a non-zero
		// force.
		if (_effectHandler && force != Vector3.zero && UnityEngine.Random.value <= getStaggerChance())
		{
			_effectHandler.applyStatusEffect(StatusEffectIds.STATUS_STAGGERED, 0.2f);
		}

		if (_effectHandler && type == DamageType.TYPE_CHARGE)
		{
			_effectHandler.applyStatusEffect(StatusEffectIds.STATUS_STUNNED, 1f);
		}

		// With _minHealth above zero, this branch is never reached.
		if (_health <= 0)
		{
			_health = 0f;
			if (healthBarRoot && hideHealthBarOnDeath)
			{
				healthBarRoot.gameObject.SetActive(false);
			}

			// Without useGenericDeath, only callbacks, sounds and shake run, and the object stays
			// active.
			if (useGenericDeath)
			{
				kill();
			}
			else
			{
				onDeath();
			}

			_lastAttackSource = sourceId;

			// Gear kills are credited to the given source id, other kills to the active weapon.
			string sourceString = isDamageFromGear ? sourceId : GameData.Instance.getActiveWeapon().id.ToString();

			bool isEnemyBoss = base.gameObject.GetComponent<BossEnemyHandler>();

			if (this.type == HealthType.TYPE_HOSTILE)
			{
				if (attacker == LevelController.Instance.player) 
				{
					TrophiesManager.AddListTrophyProgress(GameData.Instance.getTrophies().KillEnemiesTrophies, 1, new Dictionary<string, string> { { "SOURCE", sourceString } }, false);
				}

				if (isEnemyBoss)
				{
					int currentLevel = GameData.Instance.getSessionLevel();
					int highestCompletedLevel = GameData.Instance.getHighestCompletedLevel();

					// when not replaying a boss level (GameData.Instance.getSessionLevel() > getHighestCompletedLevel()) is true, only then increment the trophie progress count
					if (highestCompletedLevel < currentLevel)
					{
						TrophiesManager.AddListTrophyProgress(GameData.Instance.getTrophies().KillBossesTrophies, 1, new Dictionary<string, string> { { "SOURCE", sourceString } }, false);
					}
					// The planet key is one-based, so session level 0 is reported as planet 1.
					TrophiesManager.AddListTrophyProgress(GameData.Instance.getTrophies().KillConcreteBossesTrophies, 1, new Dictionary<string, string> { { "SOURCE", sourceString }, {"PLANET", (currentLevel + 1).ToString() } }, false);
				}
				else if (!GameData.Instance.isLiveEventSession())
				{
					EliteEnemyHandler eliteEnemyHandler = GetComponent<EliteEnemyHandler>();

					if (eliteEnemyHandler != null && GameData.Instance.getCurrentChapterNumber() >= 12)
					{
						TrophiesManager.AddListTrophyProgress(GameData.Instance.getTrophies().KillEliteEnemiesOnChapters12AndUpTrophies, 1, null, false);
					}
				}
			}

			if (this.type == HealthType.TYPE_HOSTILE && isEnemyBoss && GameData.Instance.isWithoutShootingFromGun())
			{
				TrophiesManager.SetTrophyProgressToCompleted(GameData.Instance.getTrophies().KillBossWithoutShooting);
			}

			// Only direct, non-gear kills of hostiles by the player trigger the player's
			// lifeleech.
			if (this.type == HealthType.TYPE_HOSTILE && attacker == LevelController.Instance.player && isDamageFromGear == false)
			{
				LevelController.Instance.player.GetComponent<PlayerHealthHandler>().ActivateLifeleech();
			}
		}
		else
		{
			if (_onHitAction != null)
			{
				_onHitAction(damage);
			}
		}
	}

	/// <summary>
	/// The base chance is 0; subclasses override it to allow staggering.
	/// </summary>
	protected virtual float getStaggerChance()
	{
		return 0f;
	}

	public bool hasTakenDamage()
	{
		return _health < maxHealth;
	}

	/// <summary>
	/// Runs death handling and places the pooled death effect at the object's ground position (y
	/// 0.1), scaling it only when deathEffectScale is not 1. It then drops the hit action and
	/// deactivates the object. It does not check isDead or set health.
	/// </summary>
	public void kill()
	{
		onDeath();

		if(deathEffect != PoolIds.POOLED_UNNASSIGNED)
		{
			GameObject effect = ListConfig<PoolSpecs, PoolIds>.getFromPool(deathEffect);
			if (effect != null)
			{
				effect.transform.position = new Vector3(transform.position.x, 0.1f, transform.position.z);

				if(deathEffectScale != 1.0f)
				{
					ScaleableEffect scalingEffect = effect.GetComponent<ScaleableEffect>();
					if (scalingEffect)
					{
						scalingEffect.setScale(deathEffectScale);
					}
				}
			}

		}
		_onHitAction = null;
		gameObject.SetActive (false);
	}

	private void onDeath()
	{
		// Each registered callback runs once. The list is then discarded, so callbacks must be
		// registered again for a later death.
		for(int i = 0; _onDeathCallbacks != null && i < _onDeathCallbacks.Count; i++)
		{
			_onDeathCallbacks[i].Invoke();
		}
		_onDeathCallbacks = null;

		// Bosses play DeathSound and other objects play SmallDeathSound; either is skipped when
		// set to SOUND_NONE.
		if (DeathSound != SoundIds.SOUND_NONE && GetComponent<BossEnemyHandler>() != null)
		{
			AudioManager.Instance.playSound(DeathSound);
		}
		else if (SmallDeathSound != SoundIds.SOUND_NONE && GetComponent<BossEnemyHandler>() == null)
		{
			AudioManager.Instance.playSound(SmallDeathSound);
		}

		if(AdditionalDeathSounds.Length > 0) {
			for (int i = 0; i < AdditionalDeathSounds.Length; i++) {
				if (AdditionalDeathSounds [i] != SoundIds.SOUND_NONE) {
					if (AdditionalDeathSoundAreAttenuated) {
						AudioManager.Instance.playSoundAttenuatedForMulti (AdditionalDeathSounds [i], transform);
					} else {
						AudioManager.Instance.playSound (AdditionalDeathSounds [i]);
					}
				}	
			}
		}

		// Stops the near-death loop only if its trigger has fired.
		if(NearDeathPercentSoundTrigger > 0f && NearDeathSound != SoundIds.SOUND_NONE && NearDeathPercentSoundTriggerPlayed) {
			AudioManager.Instance.stopSoundLoop (NearDeathSound);
		}

		if (DeathCameraShakeStrength > 0f) {
			LevelController.Instance.mainCamera.GetComponent<CameraFollow> ().shake (.25f, DeathCameraShakeStrength, gameObject.transform.position);
		}
	}

	public virtual bool isDead()
	{
		if (_health <= 0f && _hasStarted)
		{
			return true;
		}

		return false;
	}

	public bool isGodModeActive()
	{
		// Reads the list directly, so a timed entry that has just expired still counts until
		// GodModeCheck removes it. getGodMode instead returns the cached flag that getHit uses.
		return _godModeTimedElements.Count > 0;
	}

	/// <summary>
	/// The time amount is optional. If bigger than 0, the godmode will end automatically when the passed amount of time expires.
	/// </summary>
	public void SetGodMode(bool enable, string id, float timeAmount = -1f)
	{
		// Each id owns one entry. Enabling an existing id replaces its end time, disabling removes
		// it, and disabling an unknown id does nothing. At Time.time 10 with timeAmount 3 the
		// entry ends at 13; a timeAmount of 0 or less gives -1, meaning no expiry.
		float endTime = timeAmount > 0 ? Time.time + timeAmount : -1;

		int existing = _godModeTimedElements.FindIndex(x => x.ElementId == id);

		if(existing >= 0)
		{
			if(enable)
			{
				_godModeTimedElements[existing].EndTime = endTime;
			}
			else
			{
				_godModeTimedElements.RemoveAt(existing);
			}
		}
		else
		{
			if(enable)
			{
				_godModeTimedElements.Add(new GodModeTimedElement(id, endTime));
			}
		}
	}

	public bool getGodMode()
	{
		return _godMode;
	}

	private void GodModeCheck()
	{
		// Walks backward so RemoveAt does not skip entries; entries with EndTime -1 stay until
		// disabled.
		for(int i = _godModeTimedElements.Count - 1; i >= 0; i--)
		{
			if(_godModeTimedElements[i].EndTime > 0 && Time.time >= _godModeTimedElements[i].EndTime)
			{
				_godModeTimedElements.RemoveAt(i);
			}
		}

		// The cached flag changes only here, once per Update.
		_godMode = _godModeTimedElements.Count > 0;
	}

	protected virtual void Update()
	{
		GodModeCheck();

		if(healthbar)
		{
			// Each frame closes 4 × deltaTime of the gap. For example, fill 1, ratio 0.5 and
			// deltaTime 0.05 give 1 − 0.5 × 0.2 = 0.9.
			_healthFillAmount -= (_healthFillAmount - (_health / maxHealth)) * (Time.deltaTime * 4);

			_healthFillAmount = Mathf.Clamp(_healthFillAmount, 0.0f, 1.0f);

			healthbar.fillAmount = _healthFillAmount;
		}

		// Fires once when health falls to the trigger fraction; trigger 0.25 with maximum 200
		// fires at 50 health or below.
		if (NearDeathPercentSoundTrigger > 0 && NearDeathSound != SoundIds.SOUND_NONE && (_health / maxHealth) <= NearDeathPercentSoundTrigger && !NearDeathPercentSoundTriggerPlayed) {
			if (NearDeathPercentSoundLooped) {
				AudioManager.Instance.playSoundLoop (NearDeathSound);
			} else {
				AudioManager.Instance.playSoundAttenuatedForMulti (NearDeathSound, transform);
			}
			NearDeathPercentSoundTriggerPlayed = true;
		}

		// Each channel moves back to white at 2 units per second, so a black tint clears in half a
		// second.
		if (_color.r < 1f || _color.g < 1f || _color.b < 1f)
		{
			_color.r = Mathf.Min(1.0f, _color.r + Time.deltaTime * 2);
			_color.g = Mathf.Min(1.0f, _color.g + Time.deltaTime * 2);
			_color.b = Mathf.Min(1.0f, _color.b + Time.deltaTime * 2);
			_color.a = 1f;
			if (_materialBlock != null && _renderer != null)
			{
				_materialBlock.SetColor(_colorId, _color);
				_renderer.SetPropertyBlock(_materialBlock);
			}
		}

		if(hideBarAtFullHealth && healthBarRoot != null)
		{
			// The bar is hidden only at exactly full health and shown again as soon as health
			// drops below it.
			if(_health == maxHealth && healthBarRoot.activeInHierarchy)
			{
				healthBarRoot.SetActive(false);
			}
			else if(_health < maxHealth && !healthBarRoot.activeInHierarchy)
			{
				healthBarRoot.SetActive(true);
			}
		}
	}

	private void LateUpdate()
	{
		// Unscaled time lets the wobble settle even when Time.timeScale is 0. Rotate adds to the
		// bone's current rotation each frame, by an amount that shrinks toward zero, and is
		// skipped while stunned, staggered or frozen.
		_hitRotation = Mathf.Lerp(_hitRotation, 0.0f, Time.unscaledDeltaTime * 5f);
		if(hitAnimationBone && !_effectHandler.isEffectActive(StatusEffectIds.STATUS_STUNNED) && !_effectHandler.isEffectActive(StatusEffectIds.STATUS_STAGGERED) && !_effectHandler.isEffectActive(StatusEffectIds.STATUS_FROZEN)) {
			hitAnimationBone.Rotate(hitRotationAxis.x * _hitRotation, hitRotationAxis.y * _hitRotation, hitRotationAxis.z * _hitRotation);
		}
	}

	private void OnDestroy()
	{
		// Unregisters from LevelInfo, matching the registration in Start.
		if(LevelInfo.Instance)
		{
			LevelInfo.Instance.remove(gameObject);
		}
	}

	public void SetCustomHealthMultiplier(float inMultiplier)
	{
		customHealthMultiplier = inMultiplier;
		CalculateHealthModification();
	}

	public float GetCustomHealthMultiplier()
	{
		return customHealthMultiplier;
	}

	private void CalculateHealthModification()
	{
		float currentBalanceHealth = getInitialHealth();
		// Keeps the health fraction: health 50 of 100 with a new maximum of 200 becomes 100 of
		// 200. Health must be scaled before maxHealth is overwritten, because the ratio uses the
		// old maximum.
		_health = _health * (currentBalanceHealth / maxHealth); // fix health after modification
		maxHealth = Mathf.CeilToInt(currentBalanceHealth);
	}
}
