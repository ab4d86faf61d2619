/*
 * Base for timed skill objects that belong to an owner. activate records a start and an end time,
 * plays an optional sound and takes an optional effect from a pool. Update then drives the
 * duration bar, keeps the effect on this object and calls the subclass's deactivate once the end
 * time has passed. Awake must run before activate for the pooled effect to be fetched, and
 * setOwner caches the owner's skill data for subclasses.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class Activatable : MonoBehaviour
{
	public GameObject durationFillBase;
	public Image durationFill;
	public PoolIds activationEffect;
	public SoundIds activatedSound;
	public bool dropFromOrbit;
	public bool resetOnDropComplete = true;

	protected float _startTime;
	protected float _endTime;
	protected GameObject _effect;
	private bool _isActivated;
	private bool  isPoolCreated;
	
	protected GameObject _owner;
	protected PlayerSkillsData _skillsData;

	public abstract void deactivate();
	public abstract Vector3[] getSpawnPosition();

	public virtual void activate(float end)
	{
		_isActivated = true;
		_startTime = Time.time;
		_endTime = end;

		if (activatedSound != SoundIds.SOUND_NONE)
		{
			AudioManager.Instance.playSoundAttenuatedForMulti(activatedSound, transform);	
		}
		
		// The effect is fetched only after Awake has created the pool for this instance; otherwise
		// _effect keeps whatever value it already had.
		if (activationEffect != PoolIds.POOLED_UNNASSIGNED && isPoolCreated)
		{
			_effect = ListConfig<PoolSpecs, PoolIds>.getFromPool(activationEffect);
			_effect.transform.position = transform.position;
		}
	}
	
	protected virtual void Awake()
	{
		if (!isPoolCreated && activationEffect != PoolIds.POOLED_UNNASSIGNED)
		{
			var poolSpec = ListConfig<PoolSpecs, PoolIds>.getSpecs(activationEffect);
			// Sets the pool to its initial size before its elements are added.
			poolSpec.poolSize = poolSpec.initialPoolSize;
			ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(poolSpec);
            
			isPoolCreated = true;	
		}
	}

	protected virtual void GetSkillData()
	{
		_skillsData = null;
		
		if (_owner)
		{
			_skillsData = _owner.GetComponent<PlayerSkillsData>();
		}
	}

	protected virtual void Start()
	{
		if (durationFillBase)
		{
			durationFillBase.SetActive(false);	
		}
	}

	protected virtual void Update()
	{
		// The fill runs from 1 at activation down to 0 at the end time and is clamped to that
		// range; e.g. start 10, end 20 and time 15 give 0.5.
		if (durationFill)
		{
			//update the ui
			durationFill.fillAmount = Mathf.Clamp((1f - (Time.time - _startTime) / (_endTime - _startTime )), 0f, 1f);	
		}

		if (_effect != null && _effect.activeSelf)
		{
			_effect.transform.position = transform.position;	
		}

		// An end time of zero or less never triggers deactivation here, and clearing the flag
		// first makes deactivate run once per activation.
		if (_endTime > 0f && Time.time > _endTime && _isActivated)
		{
			//deactivate
			_isActivated = false;
			deactivate();
		}

		if (durationFillBase)
		{
			// The bar is shown only while activated.
			durationFillBase.SetActive(_isActivated);
		}
	}

	void onDestroy()
	{
		StopAllCoroutines();
	}

	public virtual void setOwner(GameObject owner)
	{
		_owner = owner;
		GetSkillData();
	}

	public virtual GameObject getOwner()
	{
		return _owner;
	}

	public virtual bool isBlockingOtherActivations()
	{
		return false;
	}
}
