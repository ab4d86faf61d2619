/*
 * Melee attack that can deal continuous damage. With dpsEffect set, delayedAttack turns the effect
 * on after the contact delay. While the effect is on, Update damages the target every frame if it
 * is close enough; afterwards the effect is turned off and attackCallback runs. Without dpsEffect,
 * the base attack coroutine is used.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class MeleeHandler : AttackHandler
{
	public GameObject dpsEffect;
	public float dpsEffectDuration;

	protected override void Start()
	{
		base.Start();
		if (_specs.isMeleeAttack == false)
		{
			Debug.LogError("Assigned a ranged attack for a melee attack handler!");
		}
	}

	protected override void Update()
	{
		base.Update();

		// Damage applies only within 1.5 times the attack range plus both collider radii.
		if (dpsEffect && dpsEffect.activeSelf && _attackTarget && Vector3.Distance(_attackTarget.transform.position, transform.position) < _specs.range * 1.5f + _attackTargetColliderRadius + _selfColliderRadius)
		{
			// The attack's damage is spread over the effect's duration: 20 damage over 2 seconds
			// is 10 per second, or 0.2 in a 0.02 second frame. With duration 0, the full damage is
			// dealt each second.
			float damage = dpsEffectDuration != 0 ? getDamage() * dmgModifier / dpsEffectDuration : getDamage() * dmgModifier;

			HealthHandler attackTargetHealthHandler = _attackTarget.GetComponent<HealthHandler>();
			attackTargetHealthHandler.getHit(Vector3.zero, damage * Time.deltaTime, _specs.damageType, gameObject);
		}
	}

	public override IEnumerator delayedAttack()
	{
		if(dpsEffect == null)
		{
			// The base attack runs as its own coroutine, so this one ends at once.
			StartCoroutine(base.delayedAttack());
		}
		else
		{
			yield return new WaitForSeconds(_contactDelay);
			// If the target is gone after the contact delay, the effect is not shown and
			// attackCallback does not run.
			if (_attackTarget)
			{
				dpsEffect.SetActive(true);

				yield return new WaitForSeconds(dpsEffectDuration);

				dpsEffect.SetActive(false);

				if (attackCallback != null)
				{
					attackCallback.Invoke();
				}
			}
		}
	}

	public override void reset()
	{
		base.reset();

		if (dpsEffect)
		{
			dpsEffect.SetActive(false);
		}
	}

	private void OnValidate()
	{
		// Resets maxAngleDelta to -1 whenever the component is edited in the inspector.
		maxAngleDelta = -1;
	}
}
