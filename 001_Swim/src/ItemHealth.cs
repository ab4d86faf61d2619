/*
 * Collecting this item heals the collecting player by a fraction of maximum health, capped at the
 * maximum.
 */
using UnityEngine;

public class ItemHealth : RespawnableItem
{
	public float healthAmount = 0.33f;

	protected override void collect()
	{
		base.collect();

		//get health handler
		PlayerHealthHandler playerHealthh = _itemCollector.GetComponent<PlayerHealthHandler>();
		if (playerHealthh)
		{
			//get and change health value
			float health = playerHealthh.getHealth();
			float maxHealth = playerHealthh.getMaxHealth();

			// With max 100 and health 80, this gives 80 + 33 = 113, which is clamped to 100.
			health += maxHealth * healthAmount;
			if (health >= maxHealth)
			{
				health = maxHealth;
			}
			playerHealthh.setHealth(health);
		}
	}
}
