/*
 * Drives one row of the mission objectives list: it mirrors an Objective's handler state (active,
 * progress, finished) onto the name text, colour swatch, progress bar and checkmark, and animates
 * the row's height to collapse or expand it. SetObjective must run before UpdateObjectiveStatus or
 * ChangeState read the handler. Once an objective is set, Update also refreshes the name and the
 * bar fill every frame. ChangeState is the entry point for hiding and showing: hide is a coroutine
 * that can turn on the completion effect, waits in unscaled time, then tweens a 0-to-1 value that
 * updateHidingAnimation maps onto height. show cancels a pending delayed hide and tweens back to
 * 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveDisplay : MonoBehaviour
{
	public Image ObjectiveProgress;
	public Text ObjectiveName;
	public Image Checkmark;
	public Image ObjectiveColor;
	public GameObject ObjectiveCompleteEffect;

	private RectTransform _rectTransform;
	private Objective _objective;

	/// <summary>
	/// Heights the hiding tween lerps between: value 0 gives _maxHeight (55) and value 1 gives
	/// _minHeight (-4), so a fully collapsed row ends slightly below zero height.
	/// </summary>
	private float _minHeight = -4f;
	private float _maxHeight = 55f;
	private Color _inactiveObjectiveColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	/// <summary>
	/// Set as soon as a hide starts, before its delay, so a second hide request during the delay is
	/// ignored by ChangeState.
	/// </summary>
	private bool _isHidden = false;

	/// <summary>
	/// Last tweened value (0 shown, 1 hidden); each new tween starts from it, so reversing
	/// mid-animation continues from the current height instead of jumping.
	/// </summary>
	private float _hidingProgress = 0f;
	private float _hidingAnimationDuration = 0.3f;

    /// <summary>
    /// Only hides started with hideOnComplete are stored here, so show can cancel just those;
    /// immediate hides are not tracked.
    /// </summary>
    private IEnumerator _hideOnCompleteCoroutine;

    //VFX
    private ResourceRequest AsyncResourceRequest;

    protected virtual void Awake()
	{
		// Initial visuals: swatch visible, checkmark and the empty progress bar hidden. The whole
		// block is skipped when no progress image is assigned.
		_rectTransform = GetComponent<RectTransform>();

		if (ObjectiveProgress != null)
		{
			ObjectiveProgress.fillAmount = 0f;
			ObjectiveColor.gameObject.SetActive(true);
			Checkmark.gameObject.SetActive(false);
			ObjectiveProgress.gameObject.SetActive(false);
		}
	}

	public void SetObjective(Objective objective)
	{
		_objective = objective;

		// The name is refreshed again each frame in Update while the handler is active.
		ObjectiveName.text = _objective.Handler.GetLocalizedName();
	}

	/// <summary>
	/// Called by the tracker on status changes. Active objectives get white text and the handler's
	/// colour; a finished one swaps the swatch for the checkmark; a mandatory one with progress at
	/// 0 or 1 hides the bar, while an optional one keeps it enabled. Inactive objectives get grey
	/// text and no swatch. Requires SetObjective first.
	/// </summary>
	public void UpdateObjectiveStatus()
	{
		if (_objective.Handler.IsActive())
		{
			ObjectiveName.color = Color.white;
			float progress = _objective.Handler.GetProgress();
			ObjectiveColor.gameObject.SetActive(true);
			ObjectiveColor.color = _objective.Handler.GetColor();
			ObjectiveProgress.gameObject.SetActive(true);
			if (_objective.Handler.IsFinished())
			{
				ObjectiveColor.color = Color.white;
				ObjectiveColor.gameObject.SetActive(false);
				Checkmark.gameObject.SetActive(true);
				ObjectiveProgress.gameObject.SetActive(false);
			}
			else if (progress > 0f && progress < 1f)
			{
				ObjectiveProgress.gameObject.SetActive(true);
			}
			else if (!_objective.IsOptional)
			{
				ObjectiveProgress.gameObject.SetActive(false);
			}
		}
		else
		{
			ObjectiveColor.gameObject.SetActive(false);
			ObjectiveName.color = _inactiveObjectiveColor;
		}
	}

	/// <summary>
	/// While the handler is active: a progress strictly between 0 and 1 (e.g. 0.4) shows the bar
	/// filled to 40%; a finished objective hides only the swatch; otherwise the swatch shows and
	/// the bar hides. Does nothing until an objective is set, or while its handler is null or
	/// inactive.
	/// </summary>
	protected virtual void Update()
	{
		//fill the progress bar when the objective has progress (ex. killing monsters)
		if (_objective != null)
		{
			float progress = 0;
			if (_objective.Handler != null && _objective.Handler.IsActive()) {
				ObjectiveName.text = _objective.Handler.GetLocalizedName();
				progress = _objective.Handler.GetProgress();
				if (progress > 0 && progress < 1) {
					ObjectiveColor.gameObject.SetActive(true);
					ObjectiveProgress.gameObject.SetActive(true);
					ObjectiveProgress.fillAmount = progress;
				}
				else if (_objective.Handler.IsFinished())
				{
					ObjectiveColor.gameObject.SetActive(false);
				}
				else
				{
					ObjectiveColor.gameObject.SetActive(true);
					ObjectiveProgress.gameObject.SetActive(false);
				}
			}
		}
	}

	//hide the objective if it can go and the effect game object can spawn
	public void ShowIfActive()
	{
		// canBeHidden is passed as the hide request, so an active unfinished objective (false) is
		// shown again if hidden, while a finished or inactive one takes the hide path with effects
		// allowed.
		ChangeState(canBeHidden(), true);
	}

	/// <summary>
	/// Hide requests count only when the row is not already hidden and canBeHidden agrees; show
	/// requests only when it is hidden. With no objective the row just collapses. A finished
	/// objective also turns on the completion effect and, if shouldPlayEffect, spawns the player
	/// VFX. hideOnComplete picks a 2-second delay over an immediate collapse. When neither hide nor
	/// show applies, a finished objective still gets its completion effect.
	/// </summary>
	public void ChangeState(bool shouldHide, bool shouldPlayEffect, bool hideOnComplete = true)
	{
        // Unity cannot start coroutines on an inactive object, so calls on an inactive row are
        // dropped entirely.
        if (this.gameObject.activeInHierarchy == false)
        {
            return;
        }

        if (shouldHide && !_isHidden && canBeHidden())
        {
            if (_objective == null)
            {
                if (hideOnComplete)
                {
                    _hideOnCompleteCoroutine = hide(2, false); //delay 2 seconds
                    StartCoroutine(_hideOnCompleteCoroutine);
                }
                else
                {
                    StartCoroutine(hide(0, false));
                }
            }
            else if (_objective.Handler.IsFinished())
            {
                // This is an objective.
                if (hideOnComplete)
                {
                    _hideOnCompleteCoroutine = hide(2, true); //delay 2 seconds + show ObjectiveCompleteEffect
                    StartCoroutine(_hideOnCompleteCoroutine);
                }
                else
                {
                    StartCoroutine(hide(0, true));
                }

                if (shouldPlayEffect)
                {
                    SpawnVFXRayOnPlayer();
                }
            }
            else
            {
                // Objective exists but is inactive and unfinished (canBeHidden passed via
                // !active): collapse at once with no effect.
                StartCoroutine(hide(0, false)); 
            }

        }
		else if (!shouldHide && _isHidden)
        {
			show();
		}
		else if (_objective != null && _objective.Handler.IsFinished()) //spawn VFX if the objective will not be hidden.
        {
            ObjectiveCompleteEffect.SetActive(true);
        }
	}

	/// <summary>
	/// WaitForSecondsRealtime keeps the delay running even when Time.timeScale is 0.
	/// </summary>
	private IEnumerator hide(int delayTime, bool isEffectAvailable)
	{
        _isHidden = true;

		if (isEffectAvailable)
		{
			ObjectiveCompleteEffect.SetActive(true);
		}
            

        yield return new WaitForSecondsRealtime(delayTime);

        // Stops any running show tween on this object first so the two tweens don't fight over the
        // height.
        iTween.Stop(gameObject);
		iTween.ValueTo(gameObject, iTween.Hash(
		"from", _hidingProgress,
		"to", 1f,
		"time", _hidingAnimationDuration,
		"onupdate", "updateHidingAnimation"
		));
	}

	/// <summary>
	/// Stopping the pending delayed hide keeps a queued collapse from firing after the row is shown
	/// again.
	/// </summary>
	private void show()
	{
		// Cancel hiding
		if (_hideOnCompleteCoroutine != null)
		{
			StopCoroutine(_hideOnCompleteCoroutine);
			_hideOnCompleteCoroutine = null;
		}

		_isHidden = false;

		iTween.Stop(gameObject);
		iTween.ValueTo(gameObject, iTween.Hash(
		"from", _hidingProgress,
		"to", 0f,
		"time", _hidingAnimationDuration,
		"onupdate", "updateHidingAnimation"
		));
	}

	/// <summary>
	/// iTween onupdate target, called by name. At value 0.5 the height is Lerp(55, -4, 0.5) = 25.5,
	/// and the value is stored as the start point for the next tween.
	/// </summary>
	private void updateHidingAnimation(float value)
	{
		_rectTransform.sizeDelta = new Vector2(_rectTransform.sizeDelta.x, Mathf.Lerp(_maxHeight, _minHeight, value));
		_hidingProgress = value;
	}

	//an objective can be hidden if it doesn't exist (ex. killing monsters)
	//or if it is completed
	private bool canBeHidden()
	{
		if (_objective == null)
		{
			return true;
		}

		bool active = _objective.Handler.IsActive();
		bool finished = _objective.Handler.IsFinished();

		// Inactive objectives qualify too, not only finished ones.
		return !active || finished;
	}

    /// <summary>
    /// Starts an asynchronous load of the completion particle prefab from Resources;
    /// VFXAsyncRequestCompleted instantiates it. The try/catch covers only starting the load and
    /// subscribing, logging any exception instead of throwing.
    /// </summary>
    private void SpawnVFXRayOnPlayer()
    {
        try
        {
            AsyncResourceRequest = Resources.LoadAsync("Effects/Particles/VFX_ObjectiveComplete_Gold");
            AsyncResourceRequest.completed += new System.Action<AsyncOperation>(VFXAsyncRequestCompleted);
        }
        catch (System.Exception er)
        {
            Debug.LogError("SpawnVFX ERROR: " + er);
        }

    }

    /// <summary>
    /// Places the loaded asset at the player's position and parents it to the player so it follows
    /// them, then unsubscribes and clears the request. Removing a freshly created delegate works
    /// because delegate equality compares target and method.
    /// </summary>
    public void VFXAsyncRequestCompleted(AsyncOperation asyncOperation)
    {
        var obj = Instantiate(AsyncResourceRequest.asset) as GameObject;
        obj.transform.position = LevelController.Instance.player.transform.position;
        obj.transform.parent = LevelController.Instance.player.transform;

        AsyncResourceRequest.completed -= new System.Action<AsyncOperation>(VFXAsyncRequestCompleted);
        AsyncResourceRequest = null;
    }

    /// <summary>
    /// Unsubscribes a load still in flight when the row is disabled, so the callback won't
    /// instantiate the effect afterwards.
    /// </summary>
    private void OnDisable()
    {
        if (AsyncResourceRequest != null)
        {
            AsyncResourceRequest.completed -= new System.Action<AsyncOperation>(VFXAsyncRequestCompleted);
            AsyncResourceRequest = null;
        }
    }
}
