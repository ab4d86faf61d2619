using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the objectives of the current mission: colours them, activates the optional ones and the
/// mandatory ones one after the other, points the player's arrow at the active one, and ends the
/// level when every mandatory objective is completed or one fails.
/// </summary>
public class MissionController : MonoBehaviour
{
    private static MissionController instance;
    public static MissionController Instance { get { return instance; } }

    public GameObject ObjectivesTracker;
    /// <summary>The colour of each objective of the mission, in the mission's order.</summary>
    public Color[] ObjectiveColors;

    /// <summary>Raised when an objective starts, progresses or ends.</summary>
    public event System.Action ObjectivesStatusChanged;

    // The level ends once the "all complete" text (5 s, LevelController.AllObjectivesCompleted) or
    // the "objective failed" text (2 s) has been shown.
    private const float AllCompletedEndDelay = 5f;
    private const float FailedEndDelay = 2f;

    private Mission _mission;
    private bool _levelEnded;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // A live event plays no campaign mission; its mode controller runs its own objectives.
        _mission = GameData.Instance.GetCurrentMission();
        if (_mission == null)
        {
            return;
        }
        for (int i = 0; i < _mission.Objectives.Count; i++)
        {
            _mission.Objectives[i].Handler.SetColor(ObjectiveColors[i % ObjectiveColors.Length]);
            if (_mission.Objectives[i].IsOptional)
            {
                _mission.Objectives[i].Handler.SetActive();
            }
        }
        activateNextObjective();
        OnObjectivesStatusChanged();
    }

    /// <summary>The player's death fails the mission.</summary>
    void Update()
    {
        GameObject player = LevelController.Instance.player;
        if (_mission != null && !_levelEnded && player.activeSelf && player.GetComponent<HealthHandler>().isDead())
        {
            _levelEnded = true;
            LevelController.Instance.endGame(FailedEndDelay);
        }
    }

    public void OnObjectivesStatusChanged()
    {
        if (ObjectivesStatusChanged != null)
        {
            ObjectivesStatusChanged();
        }
    }

    /// <summary>Told by an objective that it is completed; showPopup announces it on screen.</summary>
    public void ObjectiveCompleted(IObjectiveHandler objective, bool showPopup = true)
    {
        if (showPopup)
        {
            showObjectiveCompletedPopup(objective);
        }
        activateNextObjective();
        OnObjectivesStatusChanged();
        if (!_levelEnded && AreAllMandatoryObjectivesCompleted())
        {
            _levelEnded = true;
            LevelController.Instance.AllObjectivesCompleted();
            LevelController.Instance.endGame(AllCompletedEndDelay);
        }
    }

    /// <summary>Told by an objective that it failed; a failed mandatory objective fails the level.</summary>
    public void ObjectiveFailed(IObjectiveHandler objective)
    {
        OnObjectivesStatusChanged();
        Objective failed = findObjective(objective);
        if (!_levelEnded && failed != null && !failed.IsOptional)
        {
            _levelEnded = true;
            LevelController.Instance.endGame(FailedEndDelay);
        }
    }

    /// <summary>Finishes every objective not finished yet (the debugcompletemissions command).</summary>
    public void CompleteObjectives()
    {
        foreach (Objective objective in getObjectives())
        {
            if (!objective.Handler.IsFinished())
            {
                objective.Handler.DebugFinish();
            }
        }
    }

    public bool AreAllMandatoryObjectivesCompleted()
    {
        foreach (Objective objective in getObjectives())
        {
            if (!objective.IsOptional && !objective.Handler.IsFinished())
            {
                return false;
            }
        }
        return true;
    }

    public IObjectiveHandler[] getOptionalObjectives()
    {
        List<IObjectiveHandler> optional = new List<IObjectiveHandler>();
        foreach (Objective objective in getObjectives())
        {
            if (objective.IsOptional)
            {
                optional.Add(objective.Handler);
            }
        }
        return optional.ToArray();
    }

    /// <summary>The index among the mission's optional objectives of the one on this object; -1 if none.</summary>
    public int getOptionalObjectiveIndex(GameObject objective)
    {
        IObjectiveHandler[] optional = getOptionalObjectives();
        for (int i = 0; i < optional.Length; i++)
        {
            if (((MonoBehaviour)(object)optional[i]).gameObject == objective)
            {
                return i;
            }
        }
        return -1;
    }

    public static string GetBossName(int level, bool localized)
    {
        return GameData.Instance.getCampaign().GetBossName(level, localized);
    }

    private List<Objective> getObjectives()
    {
        return _mission != null ? _mission.Objectives : new List<Objective>();
    }

    private Objective findObjective(IObjectiveHandler handler)
    {
        return getObjectives().Find(x => x.Handler == handler);
    }

    /// <summary>Activates the first mandatory objective not finished yet and points the arrow at it.</summary>
    private void activateNextObjective()
    {
        foreach (Objective objective in getObjectives())
        {
            if (!objective.IsOptional && !objective.Handler.IsFinished())
            {
                if (!objective.Handler.IsActive())
                {
                    objective.Handler.SetActive();
                }
                pointArrowAt(objective.Handler);
                return;
            }
        }
        pointArrowAt(null);
    }

    private void pointArrowAt(IObjectiveHandler objective)
    {
        ObjectiveArrow arrow = (ObjectiveArrow)LevelController.Instance.player.GetComponent<PlayerController>().objectiveIndicator;
        bool show = objective != null && objective.ShowIndicatorArrow();
        arrow.gameObject.SetActive(show);
        if (show)
        {
            arrow.SetColor(objective.GetColor());
            arrow.setTargetObjective(((MonoBehaviour)(object)objective).transform);
        }
    }

    private void showObjectiveCompletedPopup(IObjectiveHandler objective)
    {
        // The same popup LevelController uses for players joining: the scene's, or the prefab's.
        GameObject popup = GameObject.FindGameObjectWithTag("ObjectivePopup");
        if (popup == null)
            popup = Instantiate(Resources.Load("Prefabs/UI/PopupObjectiveComplete", typeof(GameObject))) as GameObject;

        popup.GetComponent<ObjectivePopup>().textHead.text = Localizer.text("OBJECTIVE_COMPLETE");
        popup.GetComponent<ObjectivePopup>().objectiveName.text = objective.GetLocalizedName();
    }
}
