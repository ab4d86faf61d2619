/*
 * Objective handler for horde mode that never finishes, always reports itself active, and is
 * always drawn in red. It has no capture area, spawn position, indicator arrow or experience
 * reward. It only holds a status text, returned as its localized name, and a progress value that
 * callers set and read back.
 */
using UnityEngine;
 
public class HordeModeObjectiveHandler : MonoBehaviour, IObjectiveHandler
{
    private string _statusText;
    private float _progress;

    /// <summary>
    /// Start resets the text to the default, so a setStatusText call made before Start is
    /// overwritten.
    /// </summary>
    private void Start()
    {
        _statusText = "HORDE";
    }

    public void setStatusText(string statusText)
    {
        _statusText = statusText;
    }
    
    public string GetName()
    {
        return "HORDE";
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

    public float GetProgress ()
    {
        return _progress;
    }

    public bool IsTargetedByEnemies()
    {
        return false;
    }

    public bool HasSpawnPosition ()
    {
        return false;
    }

    public Color GetColor ()
    {
        return Color.red;
    }

    public void SetColor (Color color)
    {
    }

    public void DebugFinish()
    {
    }

    public bool ShowIndicatorArrow()
    {
        return false;
    }

    public int GetObjectiveExp ()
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
