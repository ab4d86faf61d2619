/*
 * Completes when enough enemies have been killed after activation, measuring kills as the
 * per-frame change in the session kill count. While active, Update adds each frame's difference
 * and notifies MissionController once, and only while the player is alive.
 */
using UnityEngine;

public class ObjectiveBaseKillCount : MonoBehaviour, IObjectiveHandler {
    public int killCount;
    public int objectiveExp;
    public AnimationCurve expCurve;

    Color _indicatorColor;
    bool _finishedOverride;
    bool _isActive;
    bool _finishConfirmed;
    int currentKillCount;
    int previousFrameKillCount;

    void Update() {
        if (_isActive && !_finishConfirmed) {
            int killsInFrame = GameData.Instance.getSessionKillCount() - previousFrameKillCount;
            currentKillCount += killsInFrame;
            // A finished count is not confirmed while the player's health is zero, so it is
            // rechecked on later frames.
            if (IsFinished() && LevelController.Instance.player.GetComponent<HealthHandler>().getHealth() > 0) {
                _finishConfirmed = true;
                MissionController.Instance.ObjectiveCompleted(this, false);
            }
        }
        // Updated every frame, even while inactive, so kills made before SetActive are never
        // counted.
        previousFrameKillCount = GameData.Instance.getSessionKillCount();
    }

    public string GetName() {
        return "OBJECTIVE_BASE_KILL_X_ENEMIES";
    }

    public string GetLocalizedName() {
        string text = Localizer.text("OBJECTIVE_KILL_X_ENEMIES");
        // Inserts the required count into the localized template at <X>.
        text = text.Replace("<X>", killCount.ToString());
        return text;
    }

    public void SetActive() {
        _isActive = true;
    }

    public bool IsFinished() {
        return _finishedOverride || currentKillCount >= killCount;
    }

    public bool IsActive() {
        return _isActive;
    }

    public float GetProgress() {
        // Clamped at 1; for example, 5 of 20 kills gives 0.25.
        return Mathf.Min((float)currentKillCount / (float)killCount, 1f);
    }

    public bool IsTargetedByEnemies() {
        return false;
    }

    public bool HasSpawnPosition() {
        return false;
    }

    public Color GetColor() {
        return _indicatorColor;
    }

    public void SetColor(Color color) {
        _indicatorColor = color;
    }

    public void DebugFinish() {
        _finishedOverride = true;
        MissionController.Instance.ObjectiveCompleted(this, false);
    }

    public bool ShowIndicatorArrow() {
        return false;
    }

    public int GetObjectiveExp() {
        return objectiveExp + Mathf.RoundToInt(expCurve.Evaluate(GameData.Instance.getPlayerLevel()));
    }

    public float GetCaptureRange() {
        return 0f;
    }

    public Vector3 GetCapturePosition() {
        return Vector3.zero;
    }

    /// <summary>
    /// Clears progress and confirmation. previousFrameKillCount is kept, so counting resumes from
    /// the current session total.
    /// </summary>
    public void Reset() {
        _finishConfirmed = false;
        currentKillCount = 0;
    }
}
