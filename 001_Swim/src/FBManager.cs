using UnityEngine;

/// <summary>
/// The game's Facebook sign-in. The Facebook SDK is absent, so it is a plain sign-in service that
/// never signs in: FBlogin logs the attempt and IsLoggedIn stays false.
/// </summary>
public static class FBManager
{
    /// <summary>True while the player is signed in to Facebook.</summary>
    public static bool IsLoggedIn { get; private set; }

    public static void FBlogin()
    {
        Debug.Log("FBManager: Facebook sign-in is not available");
    }
}
