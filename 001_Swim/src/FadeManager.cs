using UnityEngine;

/// <summary>
/// Persistent holder of the full-screen fade that purchase and offer popups switch on behind
/// themselves.
/// </summary>
public class FadeManager : MonoBehaviour
{
    private static FadeManager instance = null;

    public static FadeManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>The fade overlay object, set by the scene.</summary>
    public GameObject Fade;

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
        if (instance == this)
        {
            instance = null;
        }
    }
}
