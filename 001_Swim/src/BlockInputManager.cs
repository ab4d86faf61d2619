using UnityEngine;

/// <summary>
/// Persistent holder of the full-screen object that swallows input while it is active.
/// </summary>
public class BlockInputManager : MonoBehaviour
{
    private static BlockInputManager instance = null;

    public static BlockInputManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>The input-blocking overlay, set by the scene.</summary>
    public GameObject blockInputObject;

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
