using UnityEngine;

/// <summary>
/// Picks the targets of a turret: each frame its weapon is aimed at the nearest living hostile
/// within the weapon's range, or at nothing when none is.
/// </summary>
public class TurretAI : MonoBehaviour
{
    private TurretShootingHandler _shootingHandler;

    void Awake()
    {
        _shootingHandler = GetComponentInChildren<TurretShootingHandler>();
    }

    void Update()
    {
        if (_shootingHandler == null || LevelInfo.Instance == null)
        {
            return;
        }
        _shootingHandler.setTarget(LevelInfo.Instance.findClosestPriorityAdjusted(transform.position, false, HealthType.TYPE_HOSTILE, _shootingHandler.getRange()));
    }
}
