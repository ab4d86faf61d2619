using UnityEngine;

/// <summary>An objective of a mission or live event, as the trackers and the level see it.</summary>
public interface IObjectiveHandler
{
    string GetLocalizedName();
    void SetActive();
    bool IsActive();
    bool IsFinished();
    float GetProgress();
    Color GetColor();
    void SetColor(Color color);
    void DebugFinish();
    bool ShowIndicatorArrow();
}
