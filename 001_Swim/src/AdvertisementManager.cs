using System;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's ads: interstitials, rewarded videos and the TapJoy offer wall. No ad network is
/// present, so nothing fills: no ad is ever loaded and every show reports failure, unless a test
/// loads one with TestOnlyLoadInterstitial/TestOnlyLoadRewardedVideo; an ad loaded that way is
/// shown to the end (a rewarded video then rewards).
/// </summary>
public class AdvertisementManager : MonoBehaviour
{
    private static AdvertisementManager instance = null;

    public static AdvertisementManager Instance
    {
        get
        {
            return instance;
        }
    }

    public static string AndroidAppId { get; set; }
    public static string AndroidRewardedUnitID { get; set; }
    public static string AndroidInterstitialUnitID { get; set; }
    public static string TestDeviceId { get; set; }

    /// <summary>Tells whether the device is online; when unset, ads assume it is.</summary>
    public static Func<bool> ConnectionCheckDelegate { get; set; }

    /// <summary>Run when an ad opens over the game, to pause it.</summary>
    public static Action GameFlowSuspend { get; set; }

    /// <summary>Run when an ad closes, to resume the game.</summary>
    public static Action GameFlowResume { get; set; }

    private bool _initialized = false;
    private bool _interstitialLoaded = false;
    private bool _rewardedVideoLoaded = false;
    private string _lastResult = "none";

    // TapJoy needs its own SDK, which is absent: it never connects and has no offer wall.
    private bool _tapJoyConnected = false;
    private TapJoyObject _tapJoyOfferWall = null;

    private void Awake()
    {
        // The first instance wins and survives scene loads; any later copy destroys itself.
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            MobileAdsInitialize();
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

    /// <summary>
    /// (Re)starts the ads with the current app and unit ids; ads loaded before are dropped, and
    /// new ones are requested (with no network, none arrives).
    /// </summary>
    public void MobileAdsInitialize()
    {
        _initialized = true;
        _interstitialLoaded = false;
        _rewardedVideoLoaded = false;
        Debug.Log("Ads: initialized app " + AndroidAppId + ", interstitial unit " + AndroidInterstitialUnitID + ", rewarded unit " + AndroidRewardedUnitID
                  + (string.IsNullOrEmpty(TestDeviceId) ? string.Empty : ", test device " + TestDeviceId) + "; no fill");
    }

    /// <summary>Test-only: an interstitial arrives from the ad network.</summary>
    public void TestOnlyLoadInterstitial()
    {
        _interstitialLoaded = true;
    }

    /// <summary>Test-only: a rewarded video arrives from the ad network.</summary>
    public void TestOnlyLoadRewardedVideo()
    {
        _rewardedVideoLoaded = true;
    }

    private bool isOnline()
    {
        return ConnectionCheckDelegate == null || ConnectionCheckDelegate();
    }

    public bool HasRewardedVideo()
    {
        return _initialized && _rewardedVideoLoaded && isOnline();
    }

    private bool hasInterstitial()
    {
        return _initialized && _interstitialLoaded && isOnline();
    }

    /// <summary>
    /// Shows an interstitial if one is loaded; onFinished gets true once it has been shown and
    /// closed, false when there was none.
    /// </summary>
    public void ShowInterstitial(Action<bool> onFinished)
    {
        bool shown = hasInterstitial();
        if (shown)
        {
            _interstitialLoaded = false;
            playAd("interstitial");
        }
        _lastResult = "interstitial " + (shown ? "shown" : "not available");
        Debug.Log("Ads: " + _lastResult);
        if (onFinished != null)
        {
            onFinished(shown);
        }
    }

    /// <summary>
    /// Shows a rewarded video if one is loaded; onFinished gets true when the video was watched to
    /// the end (the player earns the reward), false when there was none.
    /// </summary>
    public void ShowRewardedVideo(Action<bool> onFinished)
    {
        bool rewarded = HasRewardedVideo();
        if (rewarded)
        {
            _rewardedVideoLoaded = false;
            playAd("rewarded video");
        }
        _lastResult = "rewarded video " + (rewarded ? "completed" : "not available");
        Debug.Log("Ads: " + _lastResult);
        if (onFinished != null)
        {
            onFinished(rewarded);
        }
    }

    // The game is suspended while the ad is up and resumed when it closes.
    private void playAd(string kind)
    {
        if (GameFlowSuspend != null)
        {
            GameFlowSuspend();
        }
        Debug.Log("Ads: showing " + kind);
        if (GameFlowResume != null)
        {
            GameFlowResume();
        }
    }

    /// <summary>
    /// A text report of the ads' state; also written to the log when toLog is true.
    /// </summary>
    public string LogAdvertisementSystemState(bool toLog)
    {
        StringBuilder state = new StringBuilder();
        state.AppendLine("Initialized: " + _initialized);
        state.AppendLine("Online: " + isOnline());
        state.AppendLine("Interstitial loaded: " + hasInterstitial());
        state.AppendLine("Rewarded video loaded: " + HasRewardedVideo());
        state.AppendLine("TapJoy connected: " + _tapJoyConnected);
        state.Append("Last result: " + _lastResult);

        string report = state.ToString();
        if (toLog)
        {
            Debug.Log("Ads state:\n" + report);
        }
        return report;
    }

    public bool IsTapJoyConnected()
    {
        return _tapJoyConnected;
    }

    /// <summary>
    /// The TapJoy offer wall placement, or null while TapJoy is not connected. With refill, its
    /// content is requested again.
    /// </summary>
    public TapJoyObject GetTapJoyOfferWall(bool refill)
    {
        if (!_tapJoyConnected)
        {
            return null;
        }
        if (_tapJoyOfferWall == null)
        {
            _tapJoyOfferWall = new TapJoyObject();
        }
        if (refill)
        {
            _tapJoyOfferWall.RefillContent();
        }
        return _tapJoyOfferWall;
    }

    /// <summary>
    /// One TapJoy placement: its content is requested with RefillContent and shown with Show.
    /// </summary>
    public class TapJoyObject
    {
        public string Status { get; private set; }

        public TapJoyObject()
        {
            Status = "No content";
        }

        /// <summary>Requests content for the placement; with no network none arrives.</summary>
        public void RefillContent()
        {
            Status = "No fill";
        }

        /// <summary>
        /// Shows the placement's content: onReward would get the currency earned; with no content
        /// nothing is shown and only onClosed runs.
        /// </summary>
        public void Show(Action<int> onReward, Action onClosed)
        {
            Status = "Not shown: no content";
            if (onClosed != null)
            {
                onClosed();
            }
        }
    }
}
