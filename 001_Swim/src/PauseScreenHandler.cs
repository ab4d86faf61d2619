using UnityEngine;

/// <summary>
/// The in-game pause screen: toggling it pauses or resumes the level and shows or hides the
/// pause panel.
/// </summary>
public class PauseScreenHandler : MonoBehaviour
{
    /// <summary>The panel shown while paused, set by the scene.</summary>
    public GameObject pausePanel;

    /// <summary>Raised when the player pauses the game from this screen.</summary>
    public event System.Action gamePaused;
    /// <summary>Raised when the player resumes the game from this screen.</summary>
    public event System.Action gameResumed;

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
        if (gameResumed != null)
        {
            gameResumed();
        }
    }

    public void togglePause()
    {
        _isPaused = !_isPaused;
        if (_isPaused)
        {
            LevelController.Instance.pauseGame();
            if (gamePaused != null)
            {
                gamePaused();
            }
        }
        else
        {
            resumeGame();
        }

        if (pausePanel != null)
        {
            pausePanel.SetActive(_isPaused);
        }
    }
}
