/*
 * Runs a defend objective. Once activated, it shows a circle, and when the circle reports
 * activation it starts a timer, turns the spawner on and makes the defend targets attackable and
 * damageable. Update drives each frame: it plays destroyed effects for dead targets, reports
 * failure once when too few targets survive, advances the timer and calls finishDefending when the
 * timer reaches defendTime. Awake must run before Start and SetActive, since it caches the circle,
 * spawner and text handler, hides the UI and saves and zeroes each attack target's priority.
 * Completion shrinks the circle, recolours and later hides the bars, and reports to
 * MissionController.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// handler that handles defend targets objective
/// </summary>
public class ObjectiveDefendTarget:ObjectiveCommon,IObjectiveHandler
{

    /// <summary>
    /// Seconds the timer must reach. Start may shorten it by a skill bonus, and GetProgress divides
    /// by it.
    /// </summary>
    public float defendTime;
    /// <summary>
    /// When true, losing any one target fails the objective; when false, only losing all of them
    /// does.
    /// </summary>
    public bool needToProtectAllTargets;

    /// <summary>
    /// Scales each frame's timer increment in Update; at 1 the timer runs at real time multiplied
    /// by the robot boost.
    /// </summary>
    protected float _defendTimeMultiplier = 1.0f;

    public Image timerProgressFill;
    public Image progressBase;
    /// <summary>
    /// One health bar per defend target. Awake and SetActive loop over this array's length and
    /// Awake indexes _healthHandler with it, so _healthHandler needs at least as many entries.
    /// </summary>
    public Image[] healthBase;
    public string objectiveNameText;
    public string defendText;
    public string defendingText;

    public int objectiveExp;
    public AnimationCurve expCurve;

    [Space()]
    [Header("Audio Settings")]

    public AudioSource ObjectiveCompletedAudioSourceToPlay;
    /// <summary>
    /// Started by UpdateAudio when the targets first become attackable, and stopped by
    /// AudioLoopsChange.
    /// </summary>
    public AudioSource ObjectiveDefendingAudioLoop;
    public bool PlayExplosionSoundOnTargetDestoy = false;
    /// <summary>
    /// Chooses when AudioLoopsChange runs: when true, in Update as the defend phase ends; when
    /// false, at the end of objectiveCompleted.
    /// </summary>
    public bool AudioLoopsChangeOnDefendFinish = false;
    /// <summary>
    /// Keeps UpdateAudio from restarting the loop, and lets AudioLoopsChange stop the loop only if
    /// it was started.
    /// </summary>
    private bool ObjectiveDefendingAudioHasStarted = false;

    [Space()]
    protected float _currentDefendTime;
    /// <summary>
    /// Set on the first frame the circle reports activation, after which the timer runs;
    /// DebugFinish sets it too.
    /// </summary>
    protected bool _isDefendTimerOn;
    
    private Color _indicatorColor;

    [SerializeField] protected HealthHandler[] _healthHandler;
    [SerializeField]protected AttackTarget[] _attackTarget;
    /// <summary>
    /// Each attack target's configured priority, saved in Awake so Update can restore it when
    /// defending starts; index i matches _attackTarget[i].
    /// </summary>
    private int[] _attackTargetDefaultPriority;
    [Header("Effects")]
    [SerializeField]
    private ParticleSystem[] _explosionEffect;
    [SerializeField]
    private GameObject[] _destroyedEffect;

    protected EnemySpawner _spawner;

    // other variables 
    private bool _failed;
    /// <summary>
    /// Set before finishDefending is called, so Update never calls it twice.
    /// </summary>
    protected bool _finishedDefending;
    private bool _isActive;
    protected ObjectiveCircle _objectiveCircle;
    protected IngameTextHandler _ingameText;
    private string _textDefending;
    private Hashtable _scaleArgs;
    /// <summary>
    /// Squared circle radius, cached in Awake and passed to ObjectiveTimeRobotCompletionBoost every
    /// frame.
    /// </summary>
    private float sqrRadius;

    #region protected methods


    /// <summary>
    /// The defend phase finish condition
    /// </summary>
    /// <returns></returns>
    public virtual bool isDefendPhaseFinished()
    {

        // Uses >= so a timer that overshoots within one frame still ends the phase; DebugFinish
        // sets the timer exactly to defendTime to meet this.
        return _currentDefendTime >= defendTime;
    }

    /// <summary>
    /// Gets the number of alive defend targets.
    /// </summary>
    /// <returns></returns>
    protected int getNumberOfAliveDefendTargets()
    {
        // Counts handlers that exist and are not dead, so empty or destroyed slots count as lost
        // targets.
        int diedCount = 0;
        for (int i = 0; i < _healthHandler.Length; i++)
        {
            if (_healthHandler[i] && !_healthHandler[i].isDead())
            {
                diedCount++;
            }
        }

        return diedCount;
    }

    /// <summary>
    /// The condition to fail the objective 
    /// </summary>
    /// <returns></returns>
    public bool isFailed()
    {
        int targets = getNumberOfAliveDefendTargets();
        // Example with three targets and two alive: with needToProtectAllTargets, 2 < 3 gives
        // failed; without it, failure needs 0 alive. An empty array returns true when the flag is
        // false, since 0 == 0.
        return needToProtectAllTargets ? targets < _healthHandler.Length : targets == 0;
    }

    /// <summary>
    /// Determines whether is targeted by enemies.
    /// </summary>
    /// <returns>
    ///   <c>true</c> if this instance is targeted by enemies; otherwise, <c>false</c>.
    /// </returns>
    public bool IsTargetedByEnemies()
    {
        // True only from the start of the defend timer until the objective finishes or fails;
        // UpdateAudio uses it to start the defending loop.
        return _isDefendTimerOn && !IsFinished() && !isFailed();
    }

    #endregion



    void Awake()
    {
        _ingameText = GetComponent<IngameTextHandler>();
        _objectiveCircle = GetComponentInChildren<ObjectiveCircle>();
        // The circle stays hidden until SetActive shows it.
        _objectiveCircle.gameObject.SetActive(false);
        // The radius is read once here, so later radius changes do not reach the boost check.
        sqrRadius = _objectiveCircle.Radius * _objectiveCircle.Radius;

        _spawner = GetComponent<EnemySpawner>();
        // The spawner stays off until the circle is activated in Update.
        _spawner.setActive(false);
        _textDefending = Localizer.text(defendingText);

        // Shared iTween arguments that spring an object's local y scale to 0 over half a second;
        // hideProgress uses them to collapse the bars.
        _scaleArgs = new Hashtable
        {
            {"easeType", iTween.EaseType.spring},
            {"y", 0f},
            {"time", 0.5f},
            {"islocal", true}
        };


        // Health bars stay hidden and handlers disabled until SetActive shows the bars and circle
        // activation enables the handlers.
        for (int i = 0; i < healthBase.Length; i++)
        {
            healthBase[i].gameObject.SetActive(false);
            _healthHandler[i].enabled = false;
        }

        // Priorities are zeroed here, restored from the saved copy when the defend timer starts,
        // then zeroed again in finishDefending.
        _attackTargetDefaultPriority = new int[_attackTarget.Length];
        for (int i = 0; i < _attackTarget.Length; i++)
        {
            _attackTargetDefaultPriority[i] = _attackTarget[i].defaultPriority;
            _attackTarget[i].defaultPriority = 0;
        }


        // The fill bar starts empty; Update sets it to the timer fraction.
        timerProgressFill.fillAmount = 0;


        progressBase.gameObject.SetActive(false);
    }

    private void Start()
    {
        // Targets stay in god mode, tagged with this class name, until Update switches it off with
        // the same tag when the defend timer starts.
        foreach (HealthHandler handler in _healthHandler)
        {
            handler.SetGodMode(true, "ObjectiveDefendTarget");
            // Max health is raised by the difficulty damage multiplier from GameData.
            handler.increaseMaxHealth(GameData.Instance.getDamageDifficultyMultiplier());
        }

        PioneerSkills skills = GameData.Instance.getSkills();
        if (skills.PassiveFasterObjectiveCompletion.IsUnlockedAndClassEquipped())
        {
            // The skill value is divided by 100. A value of 20 gives 0.2, so a 60 s defendTime
            // becomes 60 × 0.8 = 48 s; a bonus of zero or below leaves defendTime unchanged.
            float completionBonus = GameData.Instance.getSkillValue(skills.PassiveFasterObjectiveCompletion.Id) / 100.0f;
            if (completionBonus > 0)
            {
                defendTime *= (1.0f - completionBonus);
            }
        }
    }

    // hides the progress bars.
    protected IEnumerator hideProgress(bool hideHealthBars, bool hideStatusBar)
    {
        // Both parts wait on the same delay before scaling, so the completion text and colour stay
        // visible first.
        yield return CoroutineUtils.General.WaitFor1500Ms;
        if (hideHealthBars)
        {
            for (int i = 0; i < healthBase.Length; i++)
            {
                iTween.ScaleTo(healthBase[i].gameObject, _scaleArgs);
            }
        }
        if (hideStatusBar)
        {
            iTween.ScaleTo(progressBase.gameObject, _scaleArgs);
            _ingameText.hideText();
        }
    }

    // BlastDoor's death animation
    private void updateDefendTargetsDestroyState()
    {
        // Runs every frame, even before activation; the activeSelf check on the destroyed effect
        // makes each target's effects and sound fire once.
        for (int i = 0; i < _healthHandler.Length; i++)
        {
            if (  _healthHandler[i] && _healthHandler[i].isDead() && !_destroyedEffect[i].activeSelf)
            {
                // Both effects are moved to the dead target's position before being shown.
                _destroyedEffect[i].transform.position = _healthHandler[i].transform.position;
                _destroyedEffect[i].gameObject.SetActive(true);
                _explosionEffect[i].transform.position = _healthHandler[i].transform.position;
                _explosionEffect[i].gameObject.SetActive(true);

                if (PlayExplosionSoundOnTargetDestoy) AudioManager.Instance.playSound(SoundIds.SOUND_EXPLOSION);
            }
           
        }
    }

    // make the necessary actions on objective completion
    protected void objectiveCompleted()
    {

        _objectiveCircle.Shrink();
        _ingameText.showText(Localizer.Instance.getLocalizedText("OBJECTIVE_COMPLETE"), 2.0f);

        // The timer bar takes the completed colour before hideProgress shrinks it.
        timerProgressFill.color = ListConfig<ColorSpecs, ColorIds>.getSpecs(ColorIds.COLOR_COMPLETED).color;

        StartCoroutine(hideProgress(true, true));
        // turn on "objective complete" effects
        Animator[] animators = GetComponentsInChildren<Animator>();
        if (animators.Length > 0)
        {
            for (int i = 0; i < animators.Length; i++)
            {
                // Each animator gets a random speed between 0.5 and 1.2, so the completion
                // animations do not play in step.
                animators[i].speed = UnityEngine.Random.RandomRange(0.5f, 1.2f);
                animators[i].SetBool("isCompleted", true);
            }
        }
        // With the flag false the audio switch happens here; with it true, Update has already done
        // it.
        if (!AudioLoopsChangeOnDefendFinish) AudioLoopsChange();
        MissionController.Instance.ObjectiveCompleted(this);
    }

    /// <summary>
    /// Finishes the defending.
    /// </summary>
    public virtual void finishDefending()
    {
        // Priorities are zeroed and the spawner stopped before the completion effects and report.
        for (int i = 0; i < _attackTarget.Length; i++)
        {
            _attackTarget[i].defaultPriority = 0;
        }
        _spawner.setActive(false);
        objectiveCompleted();
    }

    public virtual void Update()
    {
        updateDefendTargetsDestroyState();
        // Nothing below runs before SetActive or once IsFinished is true; destroy effects and
        // audio still update.
        if (_isActive && !IsFinished())
        {
            if (isFailed())
            {
                // _failed makes the failure report one-time; while the player is dead the report
                // is skipped and retried on later frames.
                if (!_failed && !LevelController.Instance.player.GetComponent<HealthHandler>().isDead())
                {
                    _failed = true;
                    _ingameText.showText(Localizer.Instance.getLocalizedText("OBJECTIVE_FAILED"), 2.0f);
                    MissionController.Instance.ObjectiveFailed(this);
                }
            }
            else
            {
                // Runs on the first frame the circle is activated: restores priorities, enables
                // the handlers, lifts god mode, then turns on the spawner. The loop indexes
                // _healthHandler by _attackTarget's length, so their entries must match by index.
                if (!_isDefendTimerOn && _objectiveCircle.isActivated())
                {
                    _isDefendTimerOn = true;
                    for (int i = 0; i < _attackTarget.Length; i++)
                    {
                        _attackTarget[i].defaultPriority = _attackTargetDefaultPriority[i];
                        _healthHandler[i].enabled = true;
                        _healthHandler[i].SetGodMode(false, "ObjectiveDefendTarget");
                    }
                    _ingameText.showText(Localizer.text(defendText));
                    _spawner.setActive(true);
                }

                if (_isDefendTimerOn)
                {
                    _ingameText.setText(_textDefending);
                    // Example: at 60 fps with a multiplier of 1 and a boost of 1, the timer gains
                    // about 0.0167 per frame and reaches a 48 s defendTime after 48 s; a boost of
                    // 2 halves that.
                    _currentDefendTime += Time.deltaTime * _defendTimeMultiplier * ObjectiveTimeRobotCompletionBoost(transform.position, sqrRadius);
                    timerProgressFill.fillAmount = _currentDefendTime / defendTime;
                }

                // This check runs even before the timer starts, but the timer only grows once it
                // is on.
                if (isDefendPhaseFinished() && !_finishedDefending)
                {
                    _finishedDefending = true;
                    if (AudioLoopsChangeOnDefendFinish) AudioLoopsChange();
                    finishDefending();
                }
            }
        }
        UpdateAudio();
    }

    /// <summary>
    /// Gets the progress.
    /// </summary>
    /// <returns></returns>
    public virtual float GetProgress()
    {
        // Unclamped fraction of defendTime; with 30 of 60 s done it returns 0.5.
        return _currentDefendTime / defendTime;
    }
    #region IObjectiveHandler
    public string GetName()
    {
        return objectiveNameText;
    }

    public string GetLocalizedName()
    {
        return Localizer.text(objectiveNameText);
    }


    public void SetActive()
    {
        // Shows the circle, health bars, status bar and objective name; the timer still waits for
        // the circle's activation.
        _isActive = true;
        _objectiveCircle.gameObject.SetActive(true);
        for (int i = 0; i < healthBase.Length; i++)
        {
            healthBase[i].gameObject.SetActive(true);
        }
        progressBase.gameObject.SetActive(true);
        _ingameText.showText(Localizer.text(objectiveNameText),0.0f);
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public bool HasSpawnPosition()
    {
        return true;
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

    /// <summary>
    /// Used to finish the objective in debug
    /// </summary>
    public virtual void DebugFinish()
    {
        // Sets the timer to full so IsFinished is true, and reports completion to
        // MissionController with false, without finishDefending or its effects.
        _isDefendTimerOn = true;
        _currentDefendTime = defendTime;
        MissionController.Instance.ObjectiveCompleted(this, false);
    }

    public virtual bool IsFinished()
    {
        return isDefendPhaseFinished();
    }

    public bool ShowIndicatorArrow()
    {
        return true;
    }

    public int GetObjectiveExp()
    {
        // Example: objectiveExp 100 and a curve value of 24.6 at the player's level give 100 + 25
        // = 125.
        return objectiveExp + Mathf.RoundToInt(expCurve.Evaluate(GameData.Instance.getPlayerLevel()));
    }

    public float GetCaptureRange()
    {
        // One unit smaller than the circle; a radius of 5 gives 4.
        return _objectiveCircle.Radius - 1.0f;
    }

    public Vector3 GetCapturePosition()
    {
        return _objectiveCircle.transform.position;
    }

    #endregion

    // starts the defending audio loop once the targets are under attack
    private void UpdateAudio()
    {
        // Starts the loop once, on the first frame the targets are targeted, if a loop is
        // assigned.
        if (IsActive() && IsTargetedByEnemies() && ObjectiveDefendingAudioLoop != null && !ObjectiveDefendingAudioHasStarted)
        {
            ObjectiveDefendingAudioLoop.Play();
            ObjectiveDefendingAudioHasStarted = true;
        }
    }

    private void AudioLoopsChange()
    {
        // Stop is called only if the loop was started, and the completion sound plays only if
        // assigned.
        if (ObjectiveDefendingAudioLoop != null && ObjectiveDefendingAudioHasStarted)
        {
            ObjectiveDefendingAudioLoop.Stop();
        }
        if (ObjectiveCompletedAudioSourceToPlay != null)
        {
            ObjectiveCompletedAudioSourceToPlay.Play();
        }
    }
}
