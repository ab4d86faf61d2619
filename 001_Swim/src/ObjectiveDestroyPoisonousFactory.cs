/*
 * Runs a destroy-factory objective. After SetActive shows the circle and bar, Update fills a
 * progress value while the circle is activated and drains it while not, switching the spawner on
 * and off with it. When progress reaches 1, it marks the objective finished, loads a bomb prefab
 * asynchronously at a player's position, and starts a coroutine that after a delay loads an
 * explosion, removes the model and reports completion to MissionController. OnDisable drops the
 * bomb load's callback if it is still pending. Awake must run first, since it caches the circle,
 * spawner and text handler.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controller for destroy Poisous factory objective
/// </summary>
public class ObjectiveDestroyPoisonousFactory : ObjectiveCommon, IObjectiveHandler
{
    public Image timerProgressFill;
    public Image progressBase;
    public float bombPlantingTime = 5.0f;
    /// <summary>
    /// Seconds inside the circle to fill progress from 0 to 1 at a boost of 1.
    /// </summary>
    public float TimeToFillSeconds = 10.0f;
    /// <summary>
    /// Seconds to drain a full bar to 0 while the circle is not activated.
    /// </summary>
    public float TimeToUnfillSeconds = 5.0f;

    public int objectiveExp;
    public AnimationCurve expCurve;

    public ParticleSystem[] particlesDisabledOnComplete;
    public GameObject[] objectsEnabledOnComplete;

    public Animator ModelAnimator;

    private EnemySpawner _spawner;
    private Hashtable _scaleArgs;
    private bool _isActive;
    private ObjectiveCircle _objectiveCircle;
    /// <summary>
    /// Set once progress reaches 1, or by DebugFinish. It stops Update's progress logic and is what
    /// IsFinished returns.
    /// </summary>
    private bool _finishedConfirmed;
    private float _currentBombPlantingTime;
    private Color _indicatorColor;
    private IngameTextHandler _ingameText;

    private string _textPlant;
    private string _textPlanting;
    private string _textLureEnemies;
    private string _textKillEnemies;

    private ResourceRequest AsyncResourceRequest;
    private Vector3 BombInstantiationPosition;

    /// <summary>
    /// Completion fraction, clamped to 0..1 at the end of every Update.
    /// </summary>
    private float progress = 0;
    private float sqrRadius;

    void Awake()
    {
        timerProgressFill.fillAmount = 0;
        _spawner = GetComponent<EnemySpawner>();
        _spawner.setActive(false);
        // Only hideProgress uses these arguments, after setting y to 0.
        _scaleArgs = new Hashtable
        {
            {"easeType", iTween.EaseType.spring},
            {"y", 2f},
            {"time", 0.5f},
            {"islocal", true}
        };
        _objectiveCircle = GetComponentInChildren<ObjectiveCircle>();
        _objectiveCircle.gameObject.SetActive(false);
        sqrRadius = _objectiveCircle.Radius * _objectiveCircle.Radius;
        progressBase.gameObject.SetActive(false);
        _ingameText = GetComponent<IngameTextHandler>();

        _textPlant = Localizer.text("OBJECTIVE_DESTROY_NEW_FACTORY");
        _textPlanting = Localizer.text("OBJECTIVE_PLANTING_BOMB");
        _textLureEnemies = Localizer.text("OBJECTIVE_LURE_ENEMIES");
        _textKillEnemies = Localizer.text("OBJECTIVE_KILL_ALL_ENEMIES");

        // Until both tutorial flags are set, the plant text is replaced by the enter-circle
        // prompt.
        if (!GameData.Instance.tutorialFirstGameplayCompleted || !GameData.Instance.tutorialSecondGameplayCompleted)
        {
            _textLureEnemies = Localizer.text("OBJECTIVE_ENTER_CIRCLE");
            _textPlant = Localizer.text("OBJECTIVE_ENTER_CIRCLE");
        }
    }

    public bool IsFinished()
    {
        return _finishedConfirmed;
    }

    public bool isFailed()
    {
        return false;
    }

    public bool IsTargetedByEnemies()
    {
        return false;
    }

    public float GetProgress()
    {
        return progress;
    }

    private IEnumerator hideProgress()
    {
        yield return CoroutineUtils.General.WaitFor1500Ms;
        // Changes the shared arguments so the bar scales down to 0 on y.
        _scaleArgs["y"] = 0;
        iTween.ScaleTo(progressBase.gameObject, _scaleArgs);
        _ingameText.hideText();
    }

    private GameObject findPlayerInTheCircle()
    {
        var players = FindObjectsOfType<PlayerHealthHandler>();
        // Distance is measured from this object's position, not the circle's, and compared as
        // squared values, so no square root is taken.
        float maxDistanceSqr = _objectiveCircle.Radius * _objectiveCircle.Radius;
        for (int i = 0; i < players.Length; i++)
        {
            // Returns the first living player in range, or null when there is none.
            if (!players[i].isDead())
            {
                if ((players[i].gameObject.transform.position - transform.position).sqrMagnitude <= maxDistanceSqr)
                {
                    return players[i].gameObject;
                }
            }
        }
        return null;
    }

    private void Update()
    {
        if (_isActive && !_finishedConfirmed)
        {
            // The bar shows the previous frame's progress, since it is set before this frame's
            // change.
            timerProgressFill.fillAmount = GetProgress();

            if (_objectiveCircle.isActivated())
            {
                // Example: with TimeToFillSeconds 10 and a boost of 1, each second in the circle
                // adds 0.1, so the bar fills in 10 s; a boost of 2 takes 5 s.
                progress += Time.deltaTime * ObjectiveTimeRobotCompletionBoost(transform.position, sqrRadius) / TimeToFillSeconds;

                if (progress < 1.0f)
                {
                    _ingameText.showText(_textPlanting);
                    _spawner.setActive(true);
                }
                else
                {
                    // The flag is set first so this branch runs once; the destroy coroutine and
                    // bomb load then proceed on their own.
                    _finishedConfirmed = true;
                    _spawner.setActive(false);
                    _objectiveCircle.Shrink();
                    StartCoroutine(delayedDestroyAnimation());
                    GameObject player = findPlayerInTheCircle();
                    // Falls back to the circle's player when nobody living is within the radius.
                    if (player == null) player = _objectiveCircle.GetPlayer();
                    BombInstantiationPosition = player.transform.position;
                    AsyncResourceRequest = Resources.LoadAsync("Prefabs/LevelPieces/Objectives/bomb");
                    // The bomb is created in BombAsyncRequestCompleted once loading ends; its
                    // position is stored now because the player may move.
                    AsyncResourceRequest.completed += BombAsyncRequestCompleted;
                    _ingameText.setText(Localizer.text("OBJECTIVE_DETONATING"));
                }
            }
            else
            {
                // Example: with TimeToUnfillSeconds 5, a full bar empties after 5 s outside the
                // circle; the clamp below stops it at 0.
                progress -= Time.deltaTime / TimeToUnfillSeconds;
                _spawner.setActive(false);
                _ingameText.setText(_textPlant);
            }
        }

        // Runs even when inactive or finished, keeping progress within 0..1 after any fill or
        // drain.
        progress = Mathf.Clamp01(progress);
    }

    public void BombAsyncRequestCompleted(AsyncOperation asyncOperation)
    {
        // The bomb is parented to this objective, then moved to the stored world position.
        GameObject bomb = (GameObject)Instantiate(AsyncResourceRequest.asset, transform);
        bomb.transform.position = BombInstantiationPosition;

        AsyncResourceRequest.completed -= BombAsyncRequestCompleted;
        // Clearing the reference leaves OnDisable nothing to unsubscribe.
        AsyncResourceRequest = null; //free memory
    }

    private void disableParticles()
    {
        for (int i = 0; i < particlesDisabledOnComplete.Length; i++)
        {
            particlesDisabledOnComplete[i].Stop();
        }
    }

    private void enableObjects()
    {
        for (int i = 0; i < objectsEnabledOnComplete.Length; i++)
        {
            objectsEnabledOnComplete[i].SetActive(true);
        }
    }

    private IEnumerator delayedDestroyAnimation()
    {
        // After the wait, the coroutine yields until the explosion prefab has loaded, then places
        // it at this object's origin and shakes the camera.
        yield return CoroutineUtils.General.WaitFor1500Ms;
        ResourceRequest ExplosionAsyncObject = Resources.LoadAsync("Prefabs/Particles/xplosion");
        yield return ExplosionAsyncObject;
        GameObject Explosion = (GameObject)Instantiate(ExplosionAsyncObject.asset, this.transform);
        Explosion.transform.localPosition = Vector3.zero;
        LevelController.Instance.mainCamera.GetComponent<CameraFollow>().shake(0.25f, 1.5f, gameObject.transform.position);

        // The model, particles and collider are removed and the completion objects shown before
        // completion is reported.
        Destroy(ModelAnimator.gameObject);
        disableParticles();
        enableObjects();
        progressBase.gameObject.SetActive(false);
        Destroy(GetComponent<Collider>());
        MissionController.Instance.ObjectiveCompleted(this);
        _ingameText.showText(Localizer.Instance.getLocalizedText("OBJECTIVE_COMPLETE"));
        StartCoroutine(hideProgress());
    }

    public string GetName()
    {
        return "OBJECTIVE_DESTROY_NEW_FACTORY";
    }

    public string GetLocalizedName()
    {
        return Localizer.text("OBJECTIVE_DESTROY_NEW_FACTORY");
    }

    public void SetActive()
    {
        _isActive = true;
        _objectiveCircle.gameObject.SetActive(true);
        progressBase.gameObject.SetActive(true);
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
    /// Marks the objective finished and stops the spawner, then reports completion with false,
    /// skipping the bomb, explosion and UI steps.
    /// </summary>
    public void DebugFinish()
    {
        _finishedConfirmed = true;
        _spawner.setActive(false);
        MissionController.Instance.ObjectiveCompleted(this, false);
    }

    public bool ShowIndicatorArrow()
    {
        return true;
    }

    public int GetObjectiveExp()
    {
        return objectiveExp + Mathf.RoundToInt(expCurve.Evaluate(GameData.Instance.getPlayerLevel()));
    }

    public float GetCaptureRange()
    {
        // One unit less than the circle radius.
        return _objectiveCircle.Radius - 1.0f;
    }

    public Vector3 GetCapturePosition()
    {
        return _objectiveCircle.transform.position;
    }

    void OnDisable()
    {
        // Unsubscribes a pending bomb load, so its callback cannot instantiate after the object is
        // disabled.
        if (AsyncResourceRequest != null)
        {
            AsyncResourceRequest.completed -= BombAsyncRequestCompleted;
            AsyncResourceRequest = null;
        }
    }
}
