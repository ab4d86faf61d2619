/*
 * Runs a capture-zone objective: while the player stands in the circle, a timer fills, enemies
 * spawn and a looped sound fades in, and leaving the circle can drain the timer. Awake applies the
 * skill reduction to the required time and sets up hidden UI and a spring scale table, and
 * SetActive reveals the circle and the progress bar. Update detects completion one frame after the
 * timer reaches the goal and calls missionComplete. That method notifies MissionController, fires
 * onObjectiveCompleted, disables the listed colliders, flags animators and optionally hides the
 * capture model after a delay.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class ObjectiveCaptureArea : ObjectiveCommon, IObjectiveHandler {

    public delegate void objCompletedDel();
    public event objCompletedDel onObjectiveCompleted;

    public float captureTimeSeconds;
    public int objectiveExp;
    public AnimationCurve expCurve;
    public bool decreaseProgressWhenLeavingCaptureArea = true;

    [Header("UI")]
	public Image questProgress;
	public Image progressBase;

	[Header("Models and animations")]
	public GameObject captureGameObject;
	public bool destroyAfterDelay;
	public Collider[] collidersDisabledOnComplete;

    [Header("Missions texts")]
	public string ObjectiveName;
	public string captureText;
	public string capturingText;
    public AudioSource LoopedSoundAudioSource;
    public AudioSource CompleteSoundAudioSource;

	float _activeTime;
	float _captureTimeAdjusted;
	EnemySpawner _spawner;
	bool _finishedPlayed;
	ObjectiveCircle _objectiveCircle;
	bool _isActive;
	Color _indicatorColor;
	Hashtable _scaleArgs;
	IngameTextHandler _ingameText;
	string _textCapture;
	string _textCapturing;
    Animator[] animators = null;
    float sqrRadius;

	void Awake() {
        _captureTimeAdjusted = captureTimeSeconds;
        PioneerSkills skills = GameData.Instance.getSkills();
        float skillLvl = 0;
        if (skills.PassiveFasterObjectiveCompletion.IsUnlockedAndClassEquipped()) {
            skillLvl = GameData.Instance.getSkillValue(skills.PassiveFasterObjectiveCompletion.Id, 0, null) / 100;
        }

        if (skillLvl > 0) {
            // Only this adjusted time is used for progress, and captureTimeSeconds itself stays
            // unchanged; a skill fraction of 0.2 turns 30 seconds into 24.
            _captureTimeAdjusted *= (1.0f - skillLvl);
        }
        questProgress.fillAmount = 0;
		_spawner = GetComponent<EnemySpawner>();
		// The spawner starts disabled and runs only on frames when the player is capturing.
		_spawner.setActive(false);
		_finishedPlayed = false;
		// Shared iTween arguments: a spring to local y 2 over half a second.
		_scaleArgs = new Hashtable();
		_scaleArgs.Add("easeType", iTween.EaseType.spring);
		_scaleArgs.Add("y", 2f);
		_scaleArgs.Add("time", .5f);
		_scaleArgs.Add("islocal", true);
		_objectiveCircle = GetComponentInChildren<ObjectiveCircle>();
		_objectiveCircle.gameObject.SetActive(false);
        sqrRadius = _objectiveCircle.Radius * _objectiveCircle.Radius;
        progressBase.gameObject.SetActive(false);
        _ingameText = this.GetComponent<IngameTextHandler>();
        _textCapture = Localizer.text(captureText);
        _textCapturing = Localizer.text(capturingText);
        if (!(GameData.Instance.tutorialFirstGameplayCompleted && GameData.Instance.tutorialSecondGameplayCompleted)) {
            _textCapture = Localizer.text("OBJECTIVE_ENTER_CIRCLE");
        }

        if(captureGameObject)
		{
			// Animators are cached once so that playObjectsAnimations can set their isCompleted
			// flag on completion.
			animators = captureGameObject.GetComponentsInChildren<Animator>();
		}
	}

	IEnumerator hideProgress() {
		yield return CoroutineUtils.General.WaitFor1500Ms;
		// Overwrites y in the shared argument table, so the progress base scales down to 0 and any
		// later use of _scaleArgs also sees 0.
		_scaleArgs["y"] = 0;
		iTween.ScaleTo(progressBase.gameObject, _scaleArgs);
		_ingameText.hideText();
    }

	void Update() {
		if (_isActive && !_finishedPlayed) {
			// Completion is handled at the start of the frame after progress reached 1; the
			// earlier frame only stops spawning and switches sounds.
			if (IsFinished()) {
				missionComplete();
			} else {
                if (_objectiveCircle.isActivated()) {
                    // Same accrual as the other objectives: frame time, multiplied by 1.2 when the
                    // player's robot with the light skill is in the circle.
                    _activeTime += Time.deltaTime * ObjectiveTimeRobotCompletionBoost(transform.position, sqrRadius);
                    if (IsFinished()) {
                        _spawner.setActive(false);
                        if(!LoopedSoundAudioSource.IsUnityNull() && LoopedSoundAudioSource.isPlaying)
                        {
                            LoopedSoundAudioSource.Stop();
                        }
                        if(!CompleteSoundAudioSource.IsUnityNull())
                        {
                            CompleteSoundAudioSource.Play();
                        }
                    } else {
                        _spawner.setActive(true);
                    }
                    if (!LoopedSoundAudioSource.IsUnityNull()) {
                        if (!LoopedSoundAudioSource.isPlaying) {
                            LoopedSoundAudioSource.Play();
                        } else if (LoopedSoundAudioSource.volume < 1f) {
                            // Fades the loop in at 0.3 volume per second until it reaches 1.
                            LoopedSoundAudioSource.volume += 0.3f * Time.deltaTime;
                        }
                    }
                    _ingameText.setText(_textCapturing);
                } else {
                    _ingameText.setText(_textCapture);
                    _spawner.setActive(false);
                    // With this flag off, progress is kept while the player is outside, though
                    // spawning still stops.
                    if (decreaseProgressWhenLeavingCaptureArea) {
                        _activeTime -= Time.deltaTime;
                    }
                    // Progress is clamped at zero. The loop fades out only on frames where the
                    // decay pushed progress below zero, and it stops once its volume is gone.
                    if (_activeTime < 0f) {
                        _activeTime = 0f;
                        if (!LoopedSoundAudioSource.IsUnityNull()) {
                            if (LoopedSoundAudioSource.volume > 0f) {
                                LoopedSoundAudioSource.volume -= 0.3f * Time.deltaTime;
                            } else {
                                LoopedSoundAudioSource.Stop();
                            }
                        }
                    }
                }
                questProgress.fillAmount = GetProgress();
            }
        }
	}

	void missionComplete() {
		// Set first so that Update never runs this method again.
		_finishedPlayed = true;
        _ingameText.showText(Localizer.text("OBJECTIVE_COMPLETE"), 2f);
		questProgress.color = ListConfig<ColorSpecs, ColorIds>.getSpecs(ColorIds.COLOR_COMPLETED).color;
		iTween.ScaleFrom(questProgress.gameObject, _scaleArgs);
		StartCoroutine(hideProgress());
		_objectiveCircle.Shrink(0);
		// MissionController is notified before subscribers of onObjectiveCompleted.
		MissionController.Instance.ObjectiveCompleted(this);
        if (onObjectiveCompleted != null) onObjectiveCompleted();
        disableColliders();
        playObjectsAnimations ();
        tryToDestroyAfterDelay ();
        if (!LoopedSoundAudioSource.IsUnityNull()) {
            LoopedSoundAudioSource.Stop();
        }
    }

    void disableColliders()
	{
		for(int i = 0; i < collidersDisabledOnComplete.Length; i++)
		{
			collidersDisabledOnComplete[i].enabled = false;
		}
	}

	void tryToDestroyAfterDelay ()
	{
		if(destroyAfterDelay && captureGameObject)
		{
			StartCoroutine(delayedDestroy());
		}
	}

	void playObjectsAnimations (){
		if(animators != null)
		{
			for(int i=0; i<animators.Length; i++)
			{
                animators[i].SetBool("isCompleted", true);
            }
		}
	}

	IEnumerator delayedDestroy(){
		// Hides the capture model three seconds after completion rather than destroying it.
		yield return CoroutineUtils.General.WaitFor3000Ms;
		captureGameObject.SetActive(false);
	}

	public GameObject getGameObject() {
		return gameObject;
	}

	public string GetName() {
		return ObjectiveName;
	}

	public string GetLocalizedName() {
		return Localizer.text(ObjectiveName);
	}

	public void SetActive() {
		progressBase.gameObject.SetActive(true);
		_objectiveCircle.gameObject.SetActive(true);
		_isActive = true;
        _ingameText.showText(_textCapture, 0f);
    }

	public bool IsFinished() {
		// GetProgress is not clamped and may slightly exceed 1 in the finishing frame, so the
		// check uses >=.
		return GetProgress() >= 1f;
	}

	public bool IsActive() {
		return _isActive;
	}

	public float GetProgress() {
		return _activeTime / _captureTimeAdjusted;
	}

	public bool IsTargetedByEnemies() {
		return false;
	}

	public bool HasSpawnPosition() {
		return true;
	}

	public Color GetColor() {
		return _indicatorColor;
	}

	public void SetColor(Color color) {
		_indicatorColor = color;
		_objectiveCircle.SetActiveColor(color);
	}

	public void DebugFinish() {
		// Pushes time past the goal. If the objective is active, the next Update also runs
		// missionComplete, which notifies MissionController again through its one-argument call.
		_activeTime = _captureTimeAdjusted + 1.0f;
		MissionController.Instance.ObjectiveCompleted(this, false);
	}

	public bool ShowIndicatorArrow() {
		return true;
	}

	public int GetObjectiveExp() {
		return objectiveExp + Mathf.RoundToInt(expCurve.Evaluate(GameData.Instance.getPlayerLevel()));
	}

	public float GetCaptureRange() {
		return _objectiveCircle.Radius - 1f;
	}

	public Vector3 GetCapturePosition() {
		return _objectiveCircle.transform.position;
	}
}
