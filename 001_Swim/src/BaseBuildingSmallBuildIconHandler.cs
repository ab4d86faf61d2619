/*
 * Shows one of several icons over a building slot with an endless up-and-down bob, and hides it at
 * max level, while its slot is the active slot, or while the component is disabled. ActiveIcon
 * holds the chosen index, or -1 for hidden. In game mode, Start subscribes to the controller's
 * active-slot event and OnDestroy unsubscribes under the same mode check.
 */
using UnityEngine;

public class BaseBuildingSmallBuildIconHandler : MonoBehaviour
{
	private BaseController BC;

	public GameObject[] Icons;
	private int ActiveIcon;

	public int SlotId = -1;

	/// <summary>
	/// Examples: level 0 gives icon 0, level 3 of 5 gives icon 1, and level 5 of 5 gives -1 and
	/// hides. Only the max-level case changes what is on screen now.
	/// </summary>
	public void SetActiveIconBasedOnLevel(int Level, int MaxLevel)
	{
		ActiveIcon = 0;

		if (Level > 0 && Level < MaxLevel)
		{
			ActiveIcon = 1;
		}
		else if (Level > 0 && Level == MaxLevel)
		{
			ActiveIcon = -1;
			HideIcon();
		}
		else if (Level == 0)
		{
			ActiveIcon = 0;
		}
	}

	public void Start()
	{
		if (BC == null)
		{
			BC = GameObject.Find("BaseController").GetComponent<BaseController>();
			if (BC.ControllerMode == BaseControllerMode.MODE_GAME)
			{
				BC.OnActiveSlotHaveChangedAction += ActiveSlotHaveChanged;
			}
		}

	}

	public void OnDestroy()
	{
		if (BC != null && BC.ControllerMode == BaseControllerMode.MODE_GAME)
		{
			BC.OnActiveSlotHaveChangedAction -= ActiveSlotHaveChanged;
		}
	}

	public void OnEnable()
	{
		if (ActiveIcon >= 0)
		{
			ShowIcon();
		}
	}

	public void OnDisable()
	{
		HideIcon();
	}

	public void ActiveSlotHaveChanged(int Id)
	{
		if (Id == SlotId)
		{
			HideIcon();
		}
		else
		{
			ShowIcon();
		}
	}

	private void HideIcon()
	{
		for (int IconIx = 0; IconIx < Icons.Length; IconIx++)
		{
			if (Icons[IconIx] != null)
			Icons[IconIx].SetActive(false);
		}

		iTween.Stop(gameObject);
	}

	private void ShowIcon()
	{
		if (ActiveIcon >= 0 && Icons[ActiveIcon] != null)
		{
			Icons[ActiveIcon].SetActive(true);

			Vector3 NewPosition = gameObject.transform.position;
			NewPosition.y = 1.0f;
			gameObject.transform.position = NewPosition;

			// Each ShowIcon first snaps the object to y 1, then ping-pongs it to y 2 and back over
			// one second per leg.
			iTween.MoveTo(gameObject, iTween.Hash("y", 2,
				"easetype", iTween.EaseType.linear,
				"time", 1.0f,
				"looptype", iTween.LoopType.pingPong));
		}
	}
}
