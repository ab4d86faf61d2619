using UnityEngine;

public class ItemDamageEffect : ItemEffect
{
	private AttackHandler _attackHandler;
	public float damageModifier = 3.0f;

	protected override void startEffect()
	{
		//get and change damage value
		_attackHandler = GetComponent<AttackHandler>();
		// Multiplying here and dividing in removeEffect restores the value even with several
		// boosts stacked, e.g. 1 * 3 * 3 / 3 / 3 = 1.
		_attackHandler.dmgModifier *= damageModifier;

		//activate a power up effect object
		effectPoolId = PoolIds.POOLED_ITEM_DAMAGE_EFFECT;
	}

	protected override void removeEffect()
	{
		_attackHandler.dmgModifier /= damageModifier;
	}
}
