using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent manager that moves the game from one scene to another. A transition runs until the
/// new scene has been loaded; while it runs, further transitions are refused.
/// </summary>
public class TransitionManager : MonoBehaviour
{
    private static TransitionManager instance = null;

    public static TransitionManager Instance
    {
        get
        {
            return instance;
        }
    }

    private bool _isTransitioning = false;
    private string _targetSceneName;

    private void Awake()
    {
        // The first instance wins and survives scene loads; any later copy destroys itself.
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= onSceneLoaded;
        if (instance == this)
        {
            instance = null;
        }
    }

    public bool isTransitioning()
    {
        return _isTransitioning;
    }

    /// <summary>
    /// Loads the named scene. A request made while another transition is running is ignored.
    /// </summary>
    public void transitionTo(string sceneName)
    {
        if (_isTransitioning)
        {
            Debug.LogWarning("TransitionManager: already transitioning to " + _targetSceneName + ", ignoring " + sceneName);
            return;
        }

        _isTransitioning = true;
        _targetSceneName = sceneName;
        SceneManager.sceneLoaded += onSceneLoaded;
        SceneManager.LoadScene(sceneName);
    }

    private void onSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != _targetSceneName)
        {
            return;
        }

        SceneManager.sceneLoaded -= onSceneLoaded;
        _isTransitioning = false;
        _targetSceneName = null;
    }
}
