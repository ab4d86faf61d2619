/*
 * Provides a fixed versus-mode objective through IObjectiveHandler that is always active, never
 * finishes and can always be created. It has no spawn or capture position, and reports red, zero
 * experience and no indicator arrow. The display name is set to "VERSUS" in Start and can then be
 * replaced through setStatusText, while GetName keeps returning "VERSUS". Progress is only stored
 * and returned.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersusModeObjectiveHandler : MonoBehaviour, IObjectiveHandler
{
    private string _statusText;
    private float _progress = 0f;
    
    void Start()
    {
        _statusText = "VERSUS";
    }
    
    /// <summary>
    /// Start assigns "VERSUS", so a value set here before Start has run is overwritten.
    /// </summary>
    public void setStatusText( string statusText)
    {
        _statusText = statusText;
    }

    public string GetName()
    {
        return "VERSUS";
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
        return 0f;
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
