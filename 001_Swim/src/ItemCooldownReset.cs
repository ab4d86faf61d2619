using UnityEngine;

public class ItemCooldownReset : RespawnableItem
{
	protected override void collect()
	{
		base.collect();

		//get all skills of the player
		GhostHandler ghost = _itemCollector.GetComponent<GhostHandler>();
		// Only a collector with a GhostHandler resets its own slots; any other collector resets
		// the level's slots.
		SkillSlot[] skillSlots = (ghost) ? _itemCollector.GetComponents<SkillSlot>() : LevelController.Instance.getSlots();

		//set their cooldown to zero
		for (int i = 0; i < skillSlots.Length; i++)
		{
			skillSlots[i].resetCooldown();
		}
	}
}
