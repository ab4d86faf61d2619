/*
 * Reports a coop objective through IObjectiveHandler, mostly with fixed answers: it is never
 * finished, always active, targeted by enemies and red, with a capture range of 5. Only the status
 * text and progress change, through setStatusText and SetProgress. The capture position follows
 * the assigned generator object.
 */
using UnityEngine;

public class CoopEventObjectiveHandler : MonoBehaviour, IObjectiveHandler
{
    private string _statusText;
    public float _progress = 0;
    public GameObject generator;
    // Start is called before the first frame update
    private void Start()
    {
        // Start overwrites any text that setStatusText set before the first frame.
        _statusText = "COOP";
    }

    public void setStatusText(string statusText)
    {
        _statusText = statusText;
    }

    public string GetName()
    {
        return "COOP";
    }


    public string GetLocalizedName()
    {
        // Returns null until Start or setStatusText has run.
        return _statusText;
    }

    public void SetActive()
    { }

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
        return true;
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
    { }

    public void DebugFinish()
    { }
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
        return 5;
    }

    public Vector3 GetCapturePosition()
    {
        // Unity treats a destroyed object as false here, so a missing or destroyed generator
        // yields Vector3.zero.
        if (generator)
        {
            return generator.transform.position;
        }
        return Vector3.zero;
    }

    public bool CanBeCreated()
    {
        return true;
    }
}
