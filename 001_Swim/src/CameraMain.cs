using UnityEngine;

/// <summary>
/// Marks the game's main camera, so effects reach it (and its CameraFollow) through CameraMain.main.
/// </summary>
public class CameraMain : MonoBehaviour
{
    public static CameraMain main;

    void Awake()
    {
        main = this;
    }

    void OnDestroy()
    {
        if (main == this)
        {
            main = null;
        }
    }
}
