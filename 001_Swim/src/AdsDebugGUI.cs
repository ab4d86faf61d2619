/*
 * Draws a full-screen IMGUI overlay for testing the ad system by hand, and blocks the scene's own
 * touch input while it is open. Start disables the scene's raycasters and joystick components.
 * Each OnGUI pass then draws two columns. The left one shows the ad log and ad buttons, allocates
 * junk memory and reloads the scene. The right one switches and edits the ad unit IDs, shows
 * Tapjoy state and optional stats. The counters and start time are static, so they keep counting
 * across new overlays and scene reloads. EXIT re-enables the stored components and destroys the
 * overlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AdsDebugGUI : MonoBehaviour
{
    private string adLog = string.Empty;

    private string result = "ad not shown yet";

    /// <summary>
    /// Holds only the components found in Start, so EXIT restores exactly those; any created later
    /// were never disabled.
    /// </summary>
    private List<MonoBehaviour> input = new List<MonoBehaviour>();

    /// <summary>
    /// Keeping references here keeps the arrays reachable, so the garbage collector cannot reclaim
    /// them until RELEASE clears the list.
    /// </summary>
    private List<byte[]> junkAllocations = new List<byte[]>();

    public bool DisableExitButton;

    public bool ShowStats;

    /// <summary>
    /// Records which env button was last pressed in this overlay, not what the ID fields actually
    /// hold, so it reads Prod until a button is pressed.
    /// </summary>
    private bool isTestAdsEnv = false;

    /// <summary>
    /// MinValue marks "not yet set", so only the first overlay's Start stamps the uptime origin.
    /// </summary>
    private static DateTime startTime = DateTime.MinValue;

    private static int interstitialShowCount = 0;

    private static int rewardedShowCount = 0;

    private const int oneMegabyte = 1048576;

    void Start()
    {
        // The cast lets raycasters and both joystick types share one list that can be toggled with
        // a single enabled loop.
        input = GraphicRaycaster.FindObjectsOfType<GraphicRaycaster>().Select(x => x as MonoBehaviour).ToList();

        input.AddRange(FindObjectsOfType<JoystickHandler>());
        input.AddRange(FindObjectsOfType<JoystickPlacer>());

        input.ForEach(x => x.enabled = false);

        if (startTime == DateTime.MinValue)
        {
            startTime = DateTime.Now;
        }
    }

    void OnGUI()
    {
        // Drawn before the scale matrix is set, so the dark backdrop covers the screen in raw
        // pixels.
        GUI.color = new Color(0, 0, 0, 0.9f);
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);

        // Layout uses a 400-unit-tall virtual space; on a 1920x1080 screen coef is 2.7, so each
        // column is 960/2.7 ≈ 355.6 units wide.
        float coef = Screen.height / 400.0f;

        GUI.matrix = Matrix4x4.Scale(Vector3.one * coef);
        GUI.color = Color.white;

        GUILayout.BeginArea(new Rect(0 , 0, (Screen.width / 2) / coef, Screen.height / coef));

        GUILayout.Label("ADS DEBUGGER");

        if (!DisableExitButton)
            if (GUILayout.Button("EXIT"))
            {
                input.ForEach(x => x.enabled = true);
                GameObject.Destroy(this.gameObject);
            }

        if (AdvertisementManager.Instance == null)
        {
            if (GUILayout.Button("CREATE MANAGER"))
            {
                CreateMinimalAdsManager();
            }
        }
        else
        {
            // OnGUI runs several times per frame, so the log is rebuilt only every tenth frame,
            // and the last text is reused in between.
            if (Time.frameCount % 10 == 0)
            {
                adLog = AdvertisementManager.Instance.LogAdvertisementSystemState(false);
            }

            GUILayout.TextArea((adLog ?? string.Empty));

            if (GUILayout.Button("Show Interstitial"))
            {
                AdvertisementManager.Instance.ShowInterstitial((success) =>
                {
                    interstitialShowCount++;
                    result = success ? "Interstitial success" : "Interstitial NOT sucess";
                    // Turning the component back on lets the result be drawn even if the component
                    // was disabled while the ad was playing.
                    this.enabled = true;
                });
            }

            if (GUILayout.Button("Show Rewarded Video"))
            {
                AdvertisementManager.Instance.ShowRewardedVideo((success) =>
                {
                    rewardedShowCount++;
                    result = success ? "Rewarded video rewarded" : "Not rewarded by video";
                    this.enabled = true;
                });
            }
            GUILayout.Label("ADS Result: " + result);
        }

        if (GUILayout.Button("ALLOCATE 50MB JUNK"))
        {
            // allocate 50 MB that is not collected
            byte[] junk = new byte[52428800];

            junkAllocations.Add(junk);
        }

        if (GUILayout.Button("RELEASE JUNK NOW"))
        {
            // Dropping the references first is what lets the forced collection reclaim the arrays.
            junkAllocations.Clear();
            GC.Collect();
        }

        // Integer division truncates, so two arrays (104857600 bytes) show as 100 MB.
        GUILayout.Label(string.Format("Total junk: {0} MB", junkAllocations.Sum(x => x.Length) / oneMegabyte));

        // Quick level reload
        if (GUILayout.Button("Quick Level Reload"))
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        GUILayout.EndArea();

        GUILayout.BeginArea(new Rect((Screen.width / 2) / coef, 0, (Screen.width / 2) / coef, Screen.height / coef));
        // Setting both ID sets also writes the unit ID fields shown below, replacing any hand
        // edits.
        if (GUILayout.Button("Use Prod Env"))
        {
            AdvertisementManager.AndroidAppId = "YOUR_PROD_ANDROID_APP_ID";
            AdvertisementManager.AndroidRewardedUnitID = "YOUR_PROD_REWARDED_UNIT_ID";
            AdvertisementManager.AndroidInterstitialUnitID = "YOUR_PROD_INTERSTITIAL_UNIT_ID";
            // The new IDs only take effect once MobileAdsInitialize runs again; a manager created
            // later starts with them.
            AdvertisementManager.Instance?.MobileAdsInitialize();
            isTestAdsEnv = false;
        }
        if (GUILayout.Button("Use Test Env"))
        {
            AdvertisementManager.AndroidAppId = "YOUR_TEST_ANDROID_APP_ID";
            AdvertisementManager.AndroidRewardedUnitID = "YOUR_TEST_REWARDED_UNIT_ID";
            AdvertisementManager.AndroidInterstitialUnitID = "YOUR_TEST_INTERSTITIAL_UNIT_ID";
            AdvertisementManager.Instance?.MobileAdsInitialize();
            isTestAdsEnv = true;
        }

        GUILayout.Label("Curr Env: " + (isTestAdsEnv ? "Test" : "Prod"));

        GUILayout.Label("Rewarded Unit ID");
        // TextField returns the edited text on every pass, so typing writes straight into the
        // static IDs without reinitializing ads.
        AdvertisementManager.AndroidRewardedUnitID = GUILayout.TextField(AdvertisementManager.AndroidRewardedUnitID);
        GUILayout.Label("Interstitial Unit ID");
        AdvertisementManager.AndroidInterstitialUnitID = GUILayout.TextField(AdvertisementManager.AndroidInterstitialUnitID);
        GUILayout.Label("Test Device ID");
        // A null device ID shows as an empty field and is then written back, so after one pass it
        // becomes an empty string rather than null.
        AdvertisementManager.TestDeviceId = GUILayout.TextField(AdvertisementManager.TestDeviceId ?? string.Empty);

        GUILayout.Label("TapJoy: " + (AdvertisementManager.Instance != null && AdvertisementManager.Instance.IsTapJoyConnected() ? "Connected" : "Not connected"));
        GUILayout.Label("TJ REW will be soon under AdMob");

        // With no manager, null is passed and the row shows "NULL" without buttons.
        GUITapjoy("TJ OFW", AdvertisementManager.Instance?.GetTapJoyOfferWall(false));

        if (ShowStats)
        {
            string stats = GetStats();
            GUILayout.TextArea(stats);
        }

        GUILayout.EndArea();
    }

    /// <summary>
    /// Byte counts are divided by 1048576 and truncated to whole MB; uptime is measured from the
    /// static start time, so reloads don't reset it.
    /// </summary>
    private string GetStats()
    {
        string res = string.Empty;

        res += string.Format("Device {0}\n", SystemInfo.deviceName + " " + SystemInfo.deviceModel);
        res += string.Format("Interstitials {0}\n", interstitialShowCount);
        res += string.Format("Rewarded videos {0}\n", rewardedShowCount);
        res += string.Format("Memory total alloc {0} MB\n", Profiler.GetTotalAllocatedMemoryLong() / 1048576);
        res += string.Format("Memory total reserved {0} MB\n", Profiler.GetTotalReservedMemoryLong() / 1048576);
        res += string.Format("Memory mono heap {0} MB\n", Profiler.GetMonoHeapSizeLong() / 1048576);
        res += string.Format("Memory mono used {0} MB\n", Profiler.GetMonoUsedSizeLong() / 1048576);
        res += string.Format("System Memory {0} MB\n", SystemInfo.systemMemorySize);
        res += string.Format("Uptime {0}", DateTime.Now - startTime);
        return res;
    }

    private void GUITapjoy(string label, AdvertisementManager.TapJoyObject tapJoyObject)
    {
        GUILayout.BeginHorizontal();

        GUILayout.Label(label);
        GUILayout.Label((tapJoyObject == null) ? "NULL" : tapJoyObject.Status);

        // The null check comes first, so with no object the button isn't laid out at all.
        if ((tapJoyObject != null) && GUILayout.Button("Refill"))
        {
            tapJoyObject.RefillContent();
        }
        if ((tapJoyObject != null) && GUILayout.Button("Show"))
        {
            tapJoyObject.Show((i) =>
            {
                // The reward amount goes into the same result label used by AdMob ads; the
                // completion callback does nothing.
                result = "Rewarded " + i;
            }, () =>
            {
            });
        }

        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Static so it can be called without an overlay; the delegates are set before AddComponent,
    /// which runs the new component's Awake at once.
    /// </summary>
    public static void CreateMinimalAdsManager()
    {
        AdvertisementManager.ConnectionCheckDelegate = () =>
        {
            // Any reachability other than NotReachable, carrier or local network, counts as
            // connected.
            return (Application.internetReachability != NetworkReachability.NotReachable);
        };

        // No-op suspend and resume hooks, so showing an ad pauses nothing in the game.
        AdvertisementManager.GameFlowSuspend = () =>
        {
        };

        AdvertisementManager.GameFlowResume = () =>
        {
        };

        GameObject manager = new GameObject("ADSManager");

        manager.AddComponent<AdvertisementManager>();
    }
}
