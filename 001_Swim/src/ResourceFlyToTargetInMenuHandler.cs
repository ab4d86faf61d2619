using UnityEngine;

/// <summary>
/// A crystal flying to a counter of the main menu: the base's fly-to-top-bar flight, aimed at a
/// target given when it is created.
/// </summary>
public class ResourceFlyToTargetInMenuHandler : BaseBuildingFlyToTopbarHandler
{
	public void SetCurrencyFlyTarget(GameObject Target)
	{
		CurrencyFlyTarget = Target;
	}
}
