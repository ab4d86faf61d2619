/*
 * Objective handler for the boss fight event that reports itself as always active and never
 * finished. It is not targeted by enemies, has no spawn position, capture range or capture
 * position, gives no experience and shows no indicator arrow. Its displayed name is set to "BOSS
 * FIGHT" in Start and can be replaced through setStatusText. Progress is stored and returned
 * exactly as it is given.
 */
using UnityEngine;

public class BossFightEventObjectiveHandler : MonoBehaviour, IObjectiveHandler
{

    private string _statusText;
    private float _progress;
    // Use this for initialization

    void Start()
    {
        _statusText = "BOSS FIGHT";
    }

    /// <summary>
    /// Start sets the default text, so a value passed here before this object's Start has run is
    /// overwritten by "BOSS FIGHT".
    /// </summary>
    public void setStatusText(string statusText)
    {
        _statusText = statusText;
    }

    public string GetName()
    {
        return "BOSSFIGHT";
    }

    public string GetLocalizedName()
    {
        return _statusText;
    }

    public void SetActive()
    {
    }

    public bool IsFinished()
    {
        return false;
    }

    public bool IsActive()
    {
        return true;
    }

    public void SetProgress(float progress)
    {
        _progress = progress;
    }

    public float GetProgress()
    {
        return _progress;
    }

    public bool IsTargetedByEnemies()
    {
        return false;
    }

    public bool HasSpawnPosition()
    {
        return false;
    }

    public Color GetColor()
    {
        return Color.red;
    }

    public void SetColor(Color color)
    {
    }

    public void DebugFinish()
    {
    }

    public bool ShowIndicatorArrow()
    {
        return false;
    }

    public int GetObjectiveExp()
    {
        return 0;
    }

    public float GetCaptureRange()
    {
        return 0;
    }

    public Vector3 GetCapturePosition()
    {
        return Vector3.zero;
    }

    public bool CanBeCreated()
    {
        return true;
    }
}
