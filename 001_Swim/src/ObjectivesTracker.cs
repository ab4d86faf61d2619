/*
 * Builds and manages the in-mission objectives panel. On Start it reads the current mission and
 * clones TemplateDisplay once per objective, placing mandatory rows after the mandatory header and
 * optional rows after the optional header. It also clones one row per star condition not yet
 * obtained, then subscribes to MissionController's ObjectivesStatusChanged. Each status change
 * refreshes every objective row and either keeps the rows expanded or, while the list is
 * collapsed, lets each row decide via ShowIfActive. ToggleHidingObjectives flips the collapsed
 * state, rotates the arrow and pushes the state to all rows; it also runs once automatically after
 * the start delay unless the player toggled first.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ObjectivesTracker : MonoBehaviour
{
	public GameObject TemplateDisplay;
	public ObjectiveDisplay MandatoryObjectivesHeader;
	public ObjectiveDisplay OptionalObjectivesHeader;
	public GameObject StarConditionsHeader;
	public RectTransform HideArrow;
	public float BossFightTrackerYPosition;

	protected Mission _currentMisison;
	protected List<Objective> _mandatoryObjectives;
	protected List<Objective> _optionalObjectives;
	/// <summary>
	/// Holds objective rows only; star-condition rows are not added, so status updates and toggling
	/// never touch them.
	/// </summary>
	protected List<ObjectiveDisplay> _objectivesDisplays;

	protected bool _objectivesHidden = false;
	/// <summary>
	/// hideListAfterDelay collapses the list only while this is still 0, that is, if the player
	/// never toggled.
	/// </summary>
	protected int _toggleCalledCount = 0;

	protected Coroutine _hideListAfterDelayCoroutine;


	protected virtual void Start()
	{
		_currentMisison = GameData.Instance.GetCurrentMission();

		_mandatoryObjectives = new List<Objective>();
		_optionalObjectives = new List<Objective>();
		_objectivesDisplays = new List<ObjectiveDisplay>();

		//instantiate header + all objectives from mission configuration
		int currentDisplayIndex = MandatoryObjectivesHeader.transform.GetSiblingIndex() + 1;
		int currentSessionLevel = GameData.Instance.getSessionLevel();
		bool isBossLevel = GameData.Instance.isBossLevel(currentSessionLevel);

		MandatoryObjectivesHeader.gameObject.SetActive(!isBossLevel); //does not display Mandatory Header in case of boss level

		// On a boss level no objective rows are created at all, only star conditions, and the
		// tracker is moved to BossFightTrackerYPosition.
		if (!isBossLevel)
		{
			for (int i = 0; i < _currentMisison.Objectives.Count; i++)
			{
				if (!_currentMisison.Objectives[i].IsOptional)
				{
					var displayObject = (GameObject)Instantiate(TemplateDisplay, this.transform);
					var displayScript = displayObject.GetComponent<ObjectiveDisplay>();
					_objectivesDisplays.Add(displayScript);
					displayScript.SetObjective(_currentMisison.Objectives[i]);

					_mandatoryObjectives.Add(_currentMisison.Objectives[i]);

					// Mandatory rows go right after their header in order: with the header at
					// sibling index 2, the first row goes to 3 and the next to 4.
					displayObject.transform.SetSiblingIndex(currentDisplayIndex);
					currentDisplayIndex++;
				}
				else
				{
					var displayObject = (GameObject)Instantiate(TemplateDisplay, this.transform);
					var displayScript = displayObject.GetComponent<ObjectiveDisplay>();
					_objectivesDisplays.Add(displayScript);
					displayScript.SetObjective(_currentMisison.Objectives[i]);

					_optionalObjectives.Add(_currentMisison.Objectives[i]);

					if (OptionalObjectivesHeader != null)
					{
						// Optional rows go after their header by count: the first at header index
						// + 1, the second at + 2, keeping mission order. Without a header they
						// stay last, where Instantiate with a parent puts them.
						displayObject.transform.SetSiblingIndex(OptionalObjectivesHeader.transform.GetSiblingIndex() + _optionalObjectives.Count);
					}
				}

			}
		}
		else {
			//boss tracker fix position
			RectTransform trackerRectTransform = GetComponent<RectTransform>();
			trackerRectTransform.anchoredPosition = new Vector2(trackerRectTransform.anchoredPosition.x, BossFightTrackerYPosition);
		}
		// Starts hidden and is turned on only if at least one unobtained star condition gets a
		// row.
		StarConditionsHeader.SetActive(false);

		currentDisplayIndex = StarConditionsHeader.transform.GetSiblingIndex() + 1;
		for (int i = 0; i < _currentMisison.starConditionsList.Count; i++)
		{
			// Obtained conditions are skipped, so setStarCondition is always passed false here.
			var obtained = GameData.Instance.isMissionStarObtained(currentSessionLevel, i);

			if (!obtained)
			{
				var displayObject = (GameObject)Instantiate(TemplateDisplay, this.transform);
				var starConditionHandler = displayObject.GetComponent<StarConditionHandler>();
				starConditionHandler.setStarCondition(_currentMisison.starConditionsList[i], obtained);

				displayObject.transform.SetSiblingIndex(currentDisplayIndex);
				currentDisplayIndex++;
				StarConditionsHeader.SetActive(true);
			}
		}

		if (_optionalObjectives.Count == 0 && OptionalObjectivesHeader != null)
		{
			// Every boss level also lands here, since no optional objectives are collected there.
			// allOptionalObjectivesFinished then returns false, so later code never uses the
			// destroyed header.
			Destroy(OptionalObjectivesHeader.gameObject);
		}

		// Hidden only after every clone has been made from it.
		TemplateDisplay.SetActive(false);

		//hide the list after a few seconds if the player didn't touch it
		_hideListAfterDelayCoroutine = StartCoroutine(hideListAfterDelay());

		// Subscribed only after all rows exist; OnDestroy removes the handler.
		MissionController.Instance.ObjectivesStatusChanged += updateObjectivesStatus;

        //update objectives (ex. kill monster objectives)
		updateObjectivesStatus();
	}

	protected IEnumerator hideListAfterDelay()
	{
		yield return CoroutineUtils.General.WaitFor3000Ms;

		// Any toggle before the wait ends, by the player or otherwise, cancels the automatic
		// collapse.
		if (_toggleCalledCount == 0)
		{
			ToggleHidingObjectives();
		}
	}

	protected virtual void OnDestroy()
	{
		// A destroyed Unity object compares as false, so this skips unsubscribing from a
		// controller that is already gone.
		if (MissionController.Instance)
		{
			MissionController.Instance.ObjectivesStatusChanged -= updateObjectivesStatus;
		}
	}

	/// <summary>
	/// Runs at Start and on every ObjectivesStatusChanged. Each row first refreshes its visuals.
	/// While the list is collapsed, each row is shown or hidden by its own state, and the optional
	/// header collapses once all optional objectives are finished. While the list is expanded,
	/// every row is asked to show, with no effect and no delay.
	/// </summary>
	protected void updateObjectivesStatus()
	{
		for (int i = 0; i < _objectivesDisplays.Count; i++)
		{
			_objectivesDisplays[i].UpdateObjectiveStatus();
		}

		if (_objectivesHidden)
		{
			//shows objectives that become active while the rest of the list is hidden
			//don't hide objectives that are finished
			for (int i = 0; i < _objectivesDisplays.Count; i++)
			{
				_objectivesDisplays[i].ShowIfActive();
			}

            if (allOptionalObjectivesFinished())
            {
                OptionalObjectivesHeader.ChangeState(true, false, true);
            }
        }
        else {
            for (int i = 0; i < _objectivesDisplays.Count; i++)
            {
                _objectivesDisplays[i].ChangeState(false, false, false);
            }
        }

		HideArrow.gameObject.SetActive(_objectivesDisplays.Count > 1); //if only 1 objective, no need for the arrow
	}

	//hide/show objective list
	public void ToggleHidingObjectives()
	{
		// The arrow points to 0 degrees when collapsed and 180 when expanded. Rows get
		// hideOnComplete false, so finished objectives collapse immediately instead of after the
		// 2-second delay.
		_objectivesHidden = !_objectivesHidden;
		float angle = 180;
		if (_objectivesHidden) angle = 0;

		//track swrve event
		if (!_objectivesHidden)
		{
			// Only opening the list is reported, with no event parameters.
			SWRVE.SendEvent("mission.objectiveList", null);
			SWRVE.SendUserAttributes(false);
		}

		//displace arrow
		iTween.Stop(HideArrow.gameObject);
		// Stopping first lets a quick second toggle redirect the rotation to the new absolute
		// angle.
		iTween.RotateTo(HideArrow.gameObject, new Hashtable() { { "z", angle }, { "time", 0.5f } });

		//show/hide objectives tracker list
		for (int i = 0; i < _objectivesDisplays.Count; i++)
		{
			_objectivesDisplays[i].ChangeState(_objectivesHidden, false, false);
		}

        if (allOptionalObjectivesFinished())
        {
            // The optional header follows the list only once every optional objective is done;
            // otherwise it stays expanded.
            OptionalObjectivesHeader.ChangeState(_objectivesHidden, false, false);
        }

        _toggleCalledCount++;
	}

    private bool allOptionalObjectivesFinished()
    {
        // True only when there is at least one optional objective and none reports unfinished; an
        // empty list gives false. ConvertAll builds a new bool list on each call.
        return _optionalObjectives.Count > 0 && !_optionalObjectives.ConvertAll<bool>((obj) => { return obj.Handler.IsFinished(); }).Contains(false);
    }
}
