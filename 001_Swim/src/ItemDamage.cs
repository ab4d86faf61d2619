/*
 * Collecting this item adds a temporary damage boost component to the collector.
 */
using UnityEngine;

public class ItemDamage : RespawnableItem
{
	protected override void collect()
	{
		base.collect();
		_itemCollector.gameObject.AddComponent<ItemDamageEffect>();
	}
}
