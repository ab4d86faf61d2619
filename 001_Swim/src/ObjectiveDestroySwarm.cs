/*
 * Runs a destroy-nest objective in two phases. While the circle is activated, the spawner runs
 * until all its enemies are killed. After that, the circle can be deactivated, and standing in it
 * fills a bomb-planting timer that drains when the player leaves. When the timer reaches
 * bombPlantingTime, Update marks the objective finished, loads a bomb at a player's position, and
 * starts a coroutine that plays an explosion, swaps the nest for its collapsed version and reports
 * completion to MissionController. Awake must run first to cache the circle, spawner and text
 * handler.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controller for destroy swarm objective
/// </summary>
public class ObjectiveDestroySwarm : ObjectiveCommon, IObjectiveHandler
{
    public Image timerProgressFill;
    public Image progressBase;
    /// <summary>
    /// Seconds of planting needed at a boost of 1 once the enemies are killed.
    /// </summary>
    public float bombPlantingTime = 5.0f;
    public GameObject nestPrefab;
    /// <summary>
    /// Shown in place of nestPrefab when the destroy coroutine finishes.
    /// </summary>
    public GameObject nestColapsedPrefab;

    public int objectiveExp;
    public AnimationCurve expCurve;

    private EnemySpawner _spawner;
    private Hashtable _scaleArgs;
    private bool _isActive;
    private ObjectiveCircle _objectiveCircle;
    /// <summary>
    /// Set on the first frame the spawner reports all enemies killed; it switches Update from the
    /// kill phase to the planting phase.
    /// </summary>
    private bool _enemiesKilledConfirmed;
    private bool _finishedConfirmed;
    /// <summary>
    /// Planting seconds so far, reset to 0 when the kill phase ends and floored at 0 while
    /// draining.
    /// </summary>
    private float _currentBombPlantingTime;
    private Color _indicatorColor;
    private IngameTextHandler _ingameText;

    private string _textPlant;
    private string _textPlanting;
    private string _textLureEnemies;
    private string _textKillEnemies;

    private ResourceRequest AsyncResourceRequest;
    private Vector3 BombInstantiationPosition;
    private float sqrRadius;
    void Awake()
    {
        timerProgressFill.fillAmount = 0;
        _spawner = GetComponent<EnemySpawner>();
        _spawner.setActive(false);
        // Starts with y at 2 for the ScaleFrom pop of the timer bar; hideProgress later sets y to
        // 0.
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

        _textPlant = Localizer.text("OBJECTIVE_PLANT_BOMB");
        _textPlanting = Localizer.text("OBJECTIVE_PLANTING_BOMB");
        _textLureEnemies = Localizer.text("OBJECTIVE_LURE_ENEMIES");
        _textKillEnemies = Localizer.text("OBJECTIVE_KILL_ALL_ENEMIES");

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
        // Always the spawner's progress; in the planting phase Update overwrites the fill with the
        // planting fraction.
        return _spawner.getProgress();
    }

    private IEnumerator hideProgress()
    {
        yield return CoroutineUtils.General.WaitFor1500Ms;
        _scaleArgs["y"] = 0;
        iTween.ScaleTo(progressBase.gameObject, _scaleArgs);
        _ingameText.hideText();
    }

    private GameObject findPlayerInTheCircle()
    {
        var players = FindObjectsOfType<PlayerHealthHandler>();
        for (int i = 0; i < players.Length; i++)
        {
            if (!players[i].isDead())
            {
                // Compares the squared distance from this object with the cached squared radius;
                // returns the first living player inside, or null.
                if ((players[i].gameObject.transform.position - transform.position).sqrMagnitude <= sqrRadius)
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
            timerProgressFill.fillAmount = GetProgress();

            // Runs once: the circle switches to its can-be-deactivated state, the timer bar
            // springs in from a y scale of 2, and planting time restarts at 0.
            if (_spawner.areAllEnemiesKilled() && !_enemiesKilledConfirmed)
            {
                _enemiesKilledConfirmed = true;
                _objectiveCircle.ChangeToCanBeDeactivate();
                iTween.ScaleFrom(timerProgressFill.gameObject, _scaleArgs);
                _currentBombPlantingTime = 0.0f;
            }

            if (_objectiveCircle.isActivated())
            {
                // Kill phase: being in the circle shows the kill prompt and turns the spawner on.
                if (!_enemiesKilledConfirmed)
                {
                    _ingameText.showText(_textKillEnemies);
                    _spawner.setActive(true);
                }
                else
                {
                    _ingameText.showText(_textPlanting);
                    // The fill uses the time before this frame's increment, so it trails by one
                    // frame.
                    timerProgressFill.fillAmount = _currentBombPlantingTime / bombPlantingTime;
                    // Example: with bombPlantingTime 5 and a boost of 1, planting takes 5 s; at a
                    // boost of 2 it takes 2.5 s.
                    _currentBombPlantingTime += Time.deltaTime * ObjectiveTimeRobotCompletionBoost(transform.position, sqrRadius);
                    if (_currentBombPlantingTime >= bombPlantingTime)
                    {
                        // The flag is set first so this branch runs once; Update skips its logic
                        // from the next frame.
                        _finishedConfirmed = true;
                        GameObject player = findPlayerInTheCircle();
                        // Falls back to the circle's player when nobody living is within the
                        // radius.
                        if (player == null) player = _objectiveCircle.GetPlayer();
                        BombInstantiationPosition = player.transform.position;
                        _objectiveCircle.Shrink();
                        StartCoroutine(delayedDestroyAnimation());

                        AsyncResourceRequest = Resources.LoadAsync("Prefabs/LevelPieces/Objectives/bomb");
                        AsyncResourceRequest.completed += BombAsyncRequestCompleted;
                        _ingameText.setText(Localizer.text("OBJECTIVE_DETONATING"));
                    }
                }
            }
            else
            {
                if (_enemiesKilledConfirmed)
                {
                    _ingameText.showText(_textPlant);
                    // Drains at one second per second, so 3 s of planting is lost after 3 s
                    // outside; the floor keeps it from going negative.
                    _currentBombPlantingTime -= Time.deltaTime;
                    _currentBombPlantingTime = Mathf.Max(_currentBombPlantingTime, 0.0f);

                    timerProgressFill.fillAmount = _currentBombPlantingTime / bombPlantingTime;
                }
                else if (!_spawner.isActive())
                {
                    _ingameText.showText(_textLureEnemies);
                }
            }
        }
    }

    public void BombAsyncRequestCompleted(AsyncOperation asyncOperation)
    {
        GameObject bomb = (GameObject)Instantiate(AsyncResourceRequest.asset, transform);
        bomb.transform.position = BombInstantiationPosition;


        // Unsubscribes and clears the request, so OnDisable has nothing left to remove.
        AsyncResourceRequest.completed -= BombAsyncRequestCompleted;
        AsyncResourceRequest = null; //free memory
    }

    private IEnumerator delayedDestroyAnimation()
    {
        yield return CoroutineUtils.General.WaitFor1500Ms;
        ResourceRequest ExplosionAsyncObject = Resources.LoadAsync("Prefabs/Particles/ScaleableExplosion");
        // Waits until the explosion prefab has loaded, then places it at this object's origin.
        yield return ExplosionAsyncObject;
        GameObject Explosion = (GameObject)Instantiate(ExplosionAsyncObject.asset, this.transform);
        Explosion.transform.localPosition = Vector3.zero;
        // The nest is swapped for its collapsed version before completion is reported and the bar
        // is hidden.
        nestPrefab.SetActive(false);
        nestColapsedPrefab.SetActive(true);

        MissionController.Instance.ObjectiveCompleted(this);
        _ingameText.showText(Localizer.Instance.getLocalizedText("OBJECTIVE_COMPLETE"));
        StartCoroutine(hideProgress());
    }

    public string GetName()
    {
        return "OBJECTIVE_DESTROY_NEST";
    }

    public string GetLocalizedName()
    {
        return Localizer.text("OBJECTIVE_DESTROY_NEST");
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

    public void DebugFinish()
    {
        // Marks the objective finished and stops the spawner, then reports completion with false,
        // skipping the bomb and explosion.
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
        // Base experience plus the level curve's value at the player's level, rounded to an
        // integer.
        return objectiveExp + Mathf.RoundToInt(expCurve.Evaluate(GameData.Instance.getPlayerLevel()));
    }

    public float GetCaptureRange()
    {
        return _objectiveCircle.Radius - 1.0f;
    }

    public Vector3 GetCapturePosition()
    {
        return _objectiveCircle.transform.position;
    }

    void OnDisable()
    {
        if (AsyncResourceRequest != null)
        {
            // Drops a pending bomb-load callback, so it cannot instantiate after the object is
            // disabled.
            AsyncResourceRequest.completed -= BombAsyncRequestCompleted;
            AsyncResourceRequest = null;
        }
    }
}
