/*
 * Freezes the player when this bullet hits them. A coroutine run on LevelController disables tap
 * movement, the attack button and each SkillSlot under ActionButtons, and shows a freeze effect
 * with a duration display. After freezeDuration it restores all of them. The effect object, the
 * duration display and the running coroutine are static, so all freezing bullets share a single
 * freeze. A hit during a freeze stops the running coroutine and starts another that reuses the
 * effect, so the freeze lasts from the latest hit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FreezingBulletHandler : BulletHandler
{
	public GameObject FreezeEffect;
	private static GameObject freezeEffectGameobject;

	private float freezeDuration = 2f;
	private static DurationElement durationElement;
	/// <summary>
	/// Non-null while a freeze is running; the coroutine clears it when it finishes.
	/// </summary>
	private static Coroutine freezingCoroutine;

	protected override void collidedWith(GameObject obj)
	{
		base.collidedWith(obj);

		if(obj.tag == "Player")
		{
			if (freezingCoroutine != null)
			{
				LevelController.Instance.StopCoroutine(freezingCoroutine);
				// Running the coroutine on LevelController keeps the freeze going after this
				// bullet is deactivated below.
				freezingCoroutine = LevelController.Instance.StartCoroutine(freezePlayer(obj, true));
			}
			else
			{
				freezingCoroutine = LevelController.Instance.StartCoroutine(freezePlayer(obj, false));
			}

			gameObject.SetActive(false);
		}
	}

	public void SetFreezeDuration(float duration)
	{
		freezeDuration = duration;
	}

	private IEnumerator freezePlayer(GameObject target, bool isAlreadyFrozen)
	{
		TapToMove tapToMove = target.GetComponent<TapToMove>();
		GameObject attackButtonObj = GameObject.Find("AttackButton");
		Button attackButton = null;
		if (attackButtonObj != null)
		{
			attackButton = attackButtonObj.GetComponent<Button>();
		}

		GameObject actionButtonsContainer = GameObject.Find("ActionButtons");
		List<SkillSlot> skillSlots = new List<SkillSlot>();
		if(actionButtonsContainer != null)
		{
			for(int i = 0; i < actionButtonsContainer.transform.childCount; i++)
			{
				SkillSlot skillButton = actionButtonsContainer.transform.GetChild(i).GetComponent<SkillSlot>();

				if (skillButton)
				{
					skillSlots.Add(skillButton);
				}
			}

			for(int i = 0; i < skillSlots.Count; i++)
			{
				skillSlots[i].setButtonInteractable(false);
			}
		}

		if(attackButton != null)
		{
			attackButton.interactable = false;
		}

		tapToMove.stop(true);
		tapToMove.enabled = false;

		if(!isAlreadyFrozen)
		{
			// Only the first hit of a freeze creates the effect and duration display; later hits
			// only refresh its start time.
			freezeEffectGameobject = Instantiate(FreezeEffect, target.transform, false);
			durationElement = LevelController.Instance.RequestDurationElement();
			durationElement.assignOwner(freezeEffectGameobject);
			durationElement.SetDuration(freezeDuration);
			durationElement.StartCounting();
		}
		else
		{
			durationElement.refreshStartTimestamp();
		}
		// freezeDuration belongs to each bullet, so a re-freeze waits the duration of the bullet
		// that hit last.
		yield return new WaitForSeconds(freezeDuration);
		freezingCoroutine = null;
		Destroy(freezeEffectGameobject);

		freezeEffectGameobject = null;

		tapToMove.enabled = true;

		if(attackButton != null)
		{
			attackButton.interactable = true;
		}

		if(actionButtonsContainer != null)
		{
			for (int i = 0; i < skillSlots.Count; i++)
			{
				skillSlots[i].setButtonInteractable(true);
			}
		}
	}
}
