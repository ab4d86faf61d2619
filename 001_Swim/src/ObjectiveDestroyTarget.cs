using UnityEngine;

/// <summary>
/// controller for destroy target objective
/// </summary>
[RequireComponent(typeof(HealthHandler))]
public class ObjectiveDestroyTarget : MonoBehaviour
{

    private HealthHandler _healthHandler;
    

    void Start()
    {
        // RequireComponent ensures this lookup finds a HealthHandler.
        _healthHandler = GetComponent<HealthHandler>();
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
}
