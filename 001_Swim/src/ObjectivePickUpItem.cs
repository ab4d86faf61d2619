using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pick-up objective: standing in its circle for pickUpTime seconds picks the item up; leaving
/// the circle loses the progress at the same rate. Items linked to this one (other piles of the
/// same objective) count with it: the objective is finished once every one of them is picked up.
/// </summary>
public class ObjectivePickUpItem : MonoBehaviour, IObjectiveHandler
{
    public float pickUpTime;
    public string ObjectiveName;

    private ObjectiveCircle _objectiveCircle;
    private List<ObjectivePickUpItem> _linkedObjectives = new List<ObjectivePickUpItem>();
    private bool _isLinked;
    private bool _isActive;
    private bool _completionReported;
    private float _pickUpProgress;
    private Color _indicatorColor;

    protected virtual void Awake()
    {
        _objectiveCircle = GetComponentInChildren<ObjectiveCircle>();
        _objectiveCircle.gameObject.SetActive(false);
    }

    protected virtual void Update()
    {
        if (!_isActive)
        {
            return;
        }
        // A picked-up item stays picked up; the objective may still wait on its linked items.
        if (_pickUpProgress < 1f)
        {
            if (_objectiveCircle.isActivated())
            {
                _pickUpProgress = Mathf.Min(_pickUpProgress + Time.deltaTime / pickUpTime, 1f);
                if (_pickUpProgress >= 1f)
                {
                    _objectiveCircle.Shrink();
                }
            }
            else
            {
                _pickUpProgress = Mathf.Max(_pickUpProgress - Time.deltaTime / pickUpTime, 0f);
            }
        }
        // The item the others are linked to reports the objective once all of them are picked up.
        if (!_isLinked && !_completionReported && IsFinished())
        {
            _completionReported = true;
            MissionController.Instance.ObjectiveCompleted(this);
        }
    }

    /// <summary>Makes another item count as part of this objective.</summary>
    public void LinkObjective(ObjectivePickUpItem objective)
    {
        objective._isLinked = true;
        _linkedObjectives.Add(objective);
    }

    /// <summary>This item's pick-up progress, or with withLinked the share of the whole objective.</summary>
    public float GetProgress(bool withLinked)
    {
        if (!withLinked)
        {
            return _pickUpProgress;
        }
        float progress = _pickUpProgress;
        foreach (ObjectivePickUpItem linked in _linkedObjectives)
        {
            progress += linked._pickUpProgress;
        }
        return progress / (1 + _linkedObjectives.Count);
    }

    public float GetProgress()
    {
        return GetProgress(true);
    }

    public string GetLocalizedName()
    {
        return Localizer.text(ObjectiveName);
    }

    public void SetActive()
    {
        _isActive = true;
        _objectiveCircle.gameObject.SetActive(true);
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public bool IsFinished()
    {
        return GetProgress(true) >= 1f;
    }

    public Color GetColor()
    {
        return _indicatorColor;
    }

    public void SetColor(Color color)
    {
        _indicatorColor = color;
        _objectiveCircle.SetActiveColor(color);
    }

    public void DebugFinish()
    {
        _pickUpProgress = 1f;
        foreach (ObjectivePickUpItem linked in _linkedObjectives)
        {
            linked._pickUpProgress = 1f;
        }
        _completionReported = true;
        MissionController.Instance.ObjectiveCompleted(this, false);
    }

    public bool ShowIndicatorArrow()
    {
        return true;
    }
}
