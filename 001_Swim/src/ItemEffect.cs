/*
 * Runs a timed power-up on the object it is added to. Start applies the subclass change through
 * startEffect and may attach a pooled particle object. Update keeps that object on the owner and,
 * once the duration ends or the owner dies, calls removeEffect and destroys only this component.
 */
using UnityEngine;

public class ItemEffect : MonoBehaviour
{
	public float effectDuration = 15.0f;
	public PoolIds effectPoolId = PoolIds.POOLED_UNNASSIGNED;

	private HealthHandler _healthHandler;
	private GameObject _effectObject;
	private ParticleSystem _effectPs;

	private float _endTime;

	protected virtual void Start()
	{
		_healthHandler = GetComponent<HealthHandler>();
		// This runs before the pool check so that subclasses can set effectPoolId here.
		startEffect();

		//activate a power up effect object
		if (effectPoolId != PoolIds.POOLED_UNNASSIGNED)
		{
			_effectObject = ListConfig<PoolSpecs, PoolIds>.getFromPool(effectPoolId);
			if (_effectObject)
			{
				_effectObject.transform.position = transform.position;
				_effectPs = _effectObject.GetComponent<ParticleSystem>();
				if (_effectPs)
				{
					ParticleSystem.EmissionModule emission = _effectPs.emission;
					emission.enabled = true;
				}
			}
		}

		//set destroy for this mono behavior object
		_endTime = Time.time + effectDuration;
	}

	protected virtual void Update()
	{
		if (_effectObject)
		{
			//keep up with effect object
			_effectObject.transform.position = transform.position;
			if (_effectPs)
			{
				// Emission stops 0.5 seconds before the end so the particles can fade out.
				if (_effectPs.emission.enabled)
				{
					//deactivate effect gracefully if necessary
					if (Time.time + 0.5f >= _endTime || _healthHandler.isDead())
					{
						ParticleSystem.EmissionModule emission = _effectPs.emission;
						emission.enabled = false;
					}
				}
			}
		}

		//check if duration is over
		if (Time.time >= _endTime || _healthHandler.isDead())
		{
			removeEffect();
			Destroy(this);
		}
	}

	protected virtual void startEffect()
	{
	}

	protected virtual void removeEffect()
	{
	}
}
