/*
 * Draws a full-screen IMGUI debug overlay for the SWIM social service. Start disables the game's
 * UI raycasters and joystick components so taps reach only the overlay, picks a Facebook ID, and
 * registers a shared SWIMDebugInfo with SWIMManager. Update asks SWIMManager to refresh that info
 * about once per second, while OnGUI draws a left column of state and action buttons and a right
 * column listing the SWIM log. A downloaded profile is applied after a four-second countdown,
 * followed by a return to MainMenu. EXIT re-enables input and destroys the component.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Swim.Social;
using UnityEngine;
using UnityEngine.UI;

public class SWIMDebugOnGUI : MonoBehaviour
{
    private string FBUserID;
    private string status = "Ready";
    private bool previousFBLoggedIn;
    /// <summary>
    /// Static so the same info object and its log survive when the overlay is destroyed and opened
    /// again.
    /// </summary>
    private static SWIMDebugInfo debugInfo;
    /// <summary>
    /// Seconds of unscaled time since the last UpdateDebugInfo request.
    /// </summary>
    private float timeSinceLastUpdate;
    /// <summary>
    /// True while FBUserID comes from the player-name hash rather than a real Facebook ID, which
    /// makes the label read "(Fake)".
    /// </summary>
    private bool isFacebookIDFake = true;
    private string playerName = string.Empty;
    /// <summary>
    /// When true, the collected game input is enabled and the backdrop is drawn more transparent.
    /// </summary>
    private bool allowInGameInput;
    /// <summary>
    /// Game input components disabled in Start and re-enabled by EXIT or by the toggle button.
    /// </summary>
    private List<MonoBehaviour> input = new List<MonoBehaviour>();

    // Vertical scroll bar position
    private Vector2 scroll;

    private void Start()
    {
        // FindObjectsOfType returns only objects active at this moment, so input components
        // created later stay enabled.
        input = FindObjectsOfType<GraphicRaycaster>().Select(x => x as MonoBehaviour).ToList();
        input.AddRange(FindObjectsOfType<JoystickHandler>());
        input.AddRange(FindObjectsOfType<JoystickPlacer>());

        input.ForEach(x => x.enabled = false);

        if (string.IsNullOrEmpty(GameData.Instance.GetPlayerFaceBookID()))
        {
            this.SetFBUserIDNameBased();
        }
        else
        {
            this.SetFBRealUserID();
        }

        playerName = GameData.Instance.getPlayerName();

        // Only the first overlay allocates the info, capping the log at 1000 messages.
        if (debugInfo == null)
        {
            debugInfo = new SWIMDebugInfo();
            debugInfo.MaxLogMessageCount = 1000;
        }

        // Without a manager, nothing registers the info and its fields keep their defaults.
        if (SWIMManager.Instance != null)
        {
            SWIMManager.Instance.RegisterDebugInfo(debugInfo);
        }
    }

    private void SetFBRealUserID()
    {
        this.FBUserID = GameData.Instance.GetPlayerFaceBookID();
        this.isFacebookIDFake = false;
    }

    private void SetFBUserIDNameBased()
    {
        // Makes a digits-only ID from the name hash: the sign is dropped and no decimals are
        // printed, so a hash of -12345 gives "12345".
        this.FBUserID = Mathf.Abs((long)GameData.Instance.getPlayerName().GetHashCode()).ToString("####################");
        this.isFacebookIDFake = true;
    }

    private void OnGUI()
    {
        // Alpha 0.5 lets the game show through while game input is on; otherwise alpha 0.9.
        GUI.color = new Color(0, 0, 0, allowInGameInput ? 0.5f : 0.9f);
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
        // Scales the UI so 450 units fill the screen height. On a 900 px screen the scale is 2, so
        // a Screen.width/2/scale wide area covers half the physical width.
        var scale = Screen.height / 450f;
        GUI.matrix = Matrix4x4.Scale(Vector3.one * scale);
        GUI.color = Color.white;

        GUILayout.BeginArea(new Rect(0, 0, Screen.width / 2 / scale, Screen.height / scale));

        GUILayout.Label("SWIM DEBUGGER (" + debugInfo.EnvironmentType + " )");

        // Destroy is deferred to the end of the frame, so the rest of this OnGUI pass still draws.
        if (GUILayout.Button("EXIT"))
        {
            if (SWIMManager.Instance != null)
            {
                SWIMManager.Instance.UnregisterDebugInfo();
            }

            input.ForEach(x => x.enabled = true);

            Destroy(this);
        }

        // Shows DateTime.MinValue when no SocialSDK instance exists.
        GUILayout.Label("Server Time: " + (SocialSDK.Instance == null ? System.DateTime.MinValue : SWIMManager.Instance.GetCurrentServerTime()));

        GUILayout.BeginHorizontal();

        GUILayout.Label("Player Name: ");
        // The edited name is only saved when Change is pressed.
        this.playerName = GUILayout.TextField(this.playerName);
        if (GUILayout.Button("Change"))
        {
            GameData.Instance.setPlayerName(this.playerName);
            this.status = "Player name set to " + this.playerName;

            // Replaces FBUserID with a name-based ID even if a real Facebook ID was in use.
            this.SetFBUserIDNameBased();
        }

        GUILayout.EndHorizontal();

        GUILayout.Label("SWIM Endpoint: " + (debugInfo.ServerAddress ?? string.Empty) + ":" + debugInfo.ServerPort);
        GUILayout.Label("UDID: " + (debugInfo.UDID ?? string.Empty));
        // When no SocialSDK exists, placeholders are shown instead of the stored values.
        GUILayout.Label("DeviceID: " + (SocialSDK.Instance == null ? "0" : debugInfo.DeviceID));
        GUILayout.Label("AccountID: " + (SocialSDK.Instance == null ? 0 : debugInfo.AccountID));
        GUILayout.Label("SWIM State: " + (SocialSDK.Instance == null ? EConnectionState.Disconnected.ToString() : debugInfo.SWIMConnectionState));
        GUILayout.Label("SWIM Last Event: " + (debugInfo.LastSWIMSocialEvent ?? string.Empty));

        GUILayout.BeginHorizontal();

        GUILayout.Label("Facebook ID: " + (this.isFacebookIDFake ? "(Fake)" : string.Empty));
        // Both login buttons below send whatever text this field holds.
        this.FBUserID = GUILayout.TextField(this.FBUserID);

        GUILayout.EndHorizontal();

        if (GUILayout.Button("Toggle Game Interaction"))
        {
            allowInGameInput = !allowInGameInput;
            // Sets every collected component to the new state, not a per-component toggle.
            input.ForEach(x => x.enabled = allowInGameInput);
        }

        if (GUILayout.Button("Login to real FB"))
        {
            // Once the login completes, Update detects the change and switches FBUserID to the
            // real ID.
            FBManager.FBlogin();
        }

        if (GUILayout.Button("Checkin with above FB ID"))
        {
            SWIMManager.Instance.LoginService.LoginWithFacebook(Swim.Social.LoginType.ContinueWithRemoteProfile, FBUserID);
        }

        if (GUILayout.Button("Add network with above FB ID"))
        {
            SWIMManager.Instance.LoginService.LoginWithFacebook(Swim.Social.LoginType.ContinueWithLocalProfile, FBUserID);
        }

        if (GUILayout.Button("Send local profile to SWIM"))
        {
            this.status = "Sending profile ...";
            // Sizes are reported in Base64 characters, so 2048 characters reads "2.00 kB".
            string profileData = GameData.Instance.getPlayerDataAsBase64();
            
            SWIMManager.Instance.UploadProfileToRemote(profileData, () =>
            {
                this.status = string.Format("Send profile successfull {0:N2} kB", (profileData.Length / 1024.0));
            },
                () =>
                {
                    this.status = string.Format("Send profile failed {0:N2} kB", (profileData.Length / 1024.0));
                });
        }

        if (GUILayout.Button("Download remote profile from SWIM"))
        {
            this.status = "Downloading profile ...";
            // An empty profile is reported but not applied; a non-empty one starts the reset
            // countdown.
            SWIMManager.Instance.DownloadRemoteProfile((profile) =>
            {
                if (string.IsNullOrEmpty(profile))
                {
                    this.status = "Profile downloaded but empty";
                }
                else
                {
                    this.status = string.Format("Profile downloaded succesfully {0:N2} kB", (profile.Length / 1024.0));
                    StartCoroutine(UpdateLocalProfileRoutine(profile));
                }
            },
            () =>
            {
                this.status = "Profile download failed";
            });
        }

        GUILayout.Label(status);

        GUILayout.EndArea();

        GUILayout.BeginArea(new Rect(Screen.width / 2 / scale, 0, Screen.width / 2 / scale, Screen.height / scale));

        // The vertical scrollbar is always shown, and the position is kept in the scroll field
        // between frames.
        scroll = GUILayout.BeginScrollView(scroll, false, true);
        for (int i = 0; i < debugInfo.SWIMLog.Count; i++)
        {
            GUILayout.Label(debugInfo.SWIMLog[i]);
        }

        GUILayout.EndScrollView();

        GUILayout.EndArea();
    }

    private void ConflictOccured()
    {
        this.status = "Conflict Occured";
    }

    private void LoginErrorOccured()
    {
        this.status = "LoginError Occured";
    }

    /// <summary>
    /// Checks whether a remote profile exists after registration without applying it.
    /// </summary>
    private void RegisterWithFBFinish()
    {
        this.status = "Register with FB succeed (checking profile ...)";

        SWIMManager.Instance.DownloadRemoteProfile((profileStr) =>
        {
            this.status = "Register with FB succeed, profile " + (string.IsNullOrEmpty(profileStr) ? "empty" : "exists");
        },
            () =>
            {
                this.status = "Register with FB succeed but profile download failed";
            });
    }

    private void Update()
    {
        // Reacts only to changes in login state; after logging out, the last ID remains.
        if (this.previousFBLoggedIn != FBManager.IsLoggedIn)
        {
            this.previousFBLoggedIn = FBManager.IsLoggedIn;

            if (FBManager.IsLoggedIn)
            {
                this.SetFBRealUserID();
            }
        }

        // Unscaled time keeps refreshes going while Time.timeScale is 0.
        this.timeSinceLastUpdate += Time.unscaledDeltaTime;

        if (this.timeSinceLastUpdate > 1f && SWIMManager.Instance != null)
        {
            // Resetting to zero drops the overshoot, so refreshes come slightly more than a second
            // apart.
            this.timeSinceLastUpdate = 0f;
            SWIMManager.Instance.UpdateDebugInfo();
        }
    }

    /// <summary>
    /// Counts down with realtime waits so the countdown runs while paused, then overwrites local
    /// game data with the profile and reloads MainMenu.
    /// </summary>
    private IEnumerator UpdateLocalProfileRoutine(string profile)
    {
        this.status = "Game reset in 4 ...";
        yield return CoroutineUtils.Realtime.WaitFor1000Ms;
        this.status = "Game reset in 3 ...";
        yield return CoroutineUtils.Realtime.WaitFor1000Ms;
        this.status = "Game reset in 2 ...";
        yield return CoroutineUtils.Realtime.WaitFor1000Ms;
        this.status = "Game reset in 1 ...";
        yield return CoroutineUtils.Realtime.WaitFor1000Ms;

        GameData.Instance.setPlayerDataFromBase64(profile);
        TransitionManager.Instance.transitionTo("MainMenu");
    }
}
