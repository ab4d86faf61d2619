using UnityEngine;

/// <summary>
/// controller for destroy target objective
/// </summary>
[RequireComponent(typeof(HealthHandler))]
public class ObjectiveDestroyTarget : MonoBehaviour, IObjectiveHandler
{

    private HealthHandler _healthHandler;
    

    void Start()
    {
        // RequireComponent ensures this lookup finds a HealthHandler.
        _healthHandler = GetComponent<HealthHandler>();
        _healthHandler.addOnDeathCallback(() => MissionController.Instance.ObjectiveCompleted(this));
    }

    /// <summary>
    /// Completes this instance.
    /// </summary>
    public void complete()
    {
        // Zeroes health; isFinished reads the result back through isDead.
        _healthHandler.setHealth(0);
    }

    /// <summary>
    /// Determines whether this instance is finished.
    /// </summary>
    /// <returns>
    ///   <c>true</c> if this instance is finished; otherwise, <c>false</c>.
    /// </returns>
    public bool isFinished()
    {
        // Fetched lazily because this may be called before Start.
        if (_healthHandler == null)
        {
            _healthHandler = GetComponent<HealthHandler>();
        }
        return _healthHandler.isDead();
    }

    /// <summary>
    /// Gets the progress.
    /// </summary>
    /// <returns></returns>
    public float getProgress()
    {
        // Example: 25% health left gives 0.75; needs Start to have run first.
        return 1.0f - _healthHandler.getHealthPercentage();
    }

    /// <summary>
    /// Determines whether this instance is failed.
    /// </summary>
    /// <returns>
    ///   <c>true</c> if this instance is failed; otherwise, <c>false</c>.
    /// </returns>
    public bool isFailed()
    {
        return false;
    }


    /// <summary>
    /// Determines whether this instance should target.
    /// </summary>
    /// <returns>
    ///   <c>true</c> if this instance is targeted by enemies; otherwise, <c>false</c>.
    /// </returns>
    public bool shouldTarget()
    {
        return false;
    }

    /// <summary>
    /// Gets the game object of the obtjective.
    /// </summary>
    /// <returns>
    /// The game object.
    /// </returns>
    public GameObject getGameObject()
    {
        return gameObject;
    }

    private bool _isActive;
    private Color _indicatorColor;

    public string GetLocalizedName()
    {
        return Localizer.text("OBJECTIVE_DESTROY_TARGET");
    }

    public void SetActive()
    {
        _isActive = true;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public bool IsFinished()
    {
        return isFinished();
    }

    public float GetProgress()
    {
        return getProgress();
    }

    public Color GetColor()
    {
        return _indicatorColor;
    }

    public void SetColor(Color color)
    {
        _indicatorColor = color;
    }

    // The target dies: its death reports the objective completed.
    public void DebugFinish()
    {
        _healthHandler.getHit(Vector3.zero, _healthHandler.getHealth(), DamageType.TYPE_NORMAL, null);
    }

    public bool ShowIndicatorArrow()
    {
        return true;
    }
}
