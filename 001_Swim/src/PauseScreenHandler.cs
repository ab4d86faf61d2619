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
