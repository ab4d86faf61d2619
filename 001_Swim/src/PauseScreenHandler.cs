using UnityEngine;

/// <summary>
/// The in-game pause screen: toggling it pauses or resumes the level and shows or hides the
/// pause panel.
/// </summary>
public class PauseScreenHandler : MonoBehaviour
{
    /// <summary>The panel shown while paused, set by the scene.</summary>
    public GameObject pausePanel;

    private bool _isPaused;

    public bool isPaused()
    {
        return _isPaused;
    }

    /// <summary>
    /// Marks the screen paused or not and shows or hides its panel, without touching the level.
    /// </summary>
    public void SetIsPaused(bool paused)
    {
        _isPaused = paused;
        if (pausePanel != null)
        {
            pausePanel.SetActive(_isPaused);
        }
    }

    public void resumeGame()
    {
        LevelController.Instance.resumeGame();
    }

    public void togglePause()
    {
        _isPaused = !_isPaused;
        if (_isPaused)
        {
            LevelController.Instance.pauseGame();
        }
        else
        {
            LevelController.Instance.resumeGame();
        }

        if (pausePanel != null)
        {
            pausePanel.SetActive(_isPaused);
        }
    }
}
