/*
 * Collecting this item adds a temporary speed boost component to the collector.
 */
using UnityEngine;

public class ItemSpeed : RespawnableItem
{
	protected override void collect()
	{
		base.collect();
		_itemCollector.gameObject.AddComponent<ItemSpeedEffect>();
	}
}
