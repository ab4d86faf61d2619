using System;
using Swim.Social;
using UnityEngine;

/// <summary>
/// The game's facade over the SWIM social server (Swim.Social): login, connection, profile
/// storage and server messages.
/// </summary>
public class SWIMManager : MonoBehaviour
{
    private static SWIMManager instance = null;

    public static SWIMManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>True once the connection to the server has been set up.</summary>
    public static bool IsInitialized { get; private set; }

    /// <summary>Connection state and its events.</summary>
    public SWIMConnectionService ConnectionService { get; private set; }

    /// <summary>Login of the player's account.</summary>
    public SWIMLoginService LoginService { get; private set; }

    /// <summary>When true, in-app purchases are granted from the server's receipt verification.</summary>
    public bool UseSwimIAPVerificationResults;

    /// <summary>The server's settings asset, set by the scene.</summary>
    public ConfigurableSDKSettings SDKSettings;

    private SWIMDebugInfo _debugInfo;

    private void Awake()
    {
        // The first instance wins and survives scene loads; any later copy destroys itself.
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            ConnectionService = new SWIMConnectionService();
            LoginService = new SWIMLoginService();
            connect();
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
            SocialSDK.Instance.CheckInFromAnotherDevice -= onCheckInFromAnotherDevice;
            SocialSDK.Instance.VersionTooOld -= onVersionTooOld;
            SocialSDK.Instance.MaintenanceMode -= onMaintenanceMode;
            SocialSDK.Instance.PlayerBanned -= onPlayerBanned;
            SocialSDK.Instance.ConnectionStateChanged -= onConnectionStateChanged;
        }
    }

    /// <summary>
    /// Sets the SDK up with the scene's settings and connects, checking in automatically; the
    /// server's critical errors become the connection service's events and messages.
    /// </summary>
    private void connect()
    {
        if (SDKSettings == null)
        {
            return;
        }
        SocialSDK.Instance.CheckInFromAnotherDevice += onCheckInFromAnotherDevice;
        SocialSDK.Instance.VersionTooOld += onVersionTooOld;
        SocialSDK.Instance.MaintenanceMode += onMaintenanceMode;
        SocialSDK.Instance.PlayerBanned += onPlayerBanned;
        SocialSDK.Instance.ConnectionStateChanged += onConnectionStateChanged;
        SocialSDK.Instance.Setup(SDKSettings);
        SocialSDK.Instance.Start(true);
        IsInitialized = true;
    }

    // Each check-in fetches the messages that wait for the player: the results of tournament rounds that ended.
    private void onConnectionStateChanged(EConnectionState state, string line, int code)
    {
        if (state == EConnectionState.CheckedIn)
        {
            RequestGetMessages();
        }
    }

    private void onCheckInFromAnotherDevice(int deviceId)
    {
        if (ConnectionService.LoginFromAnotherDevice != null)
        {
            ConnectionService.LoginFromAnotherDevice();
        }
    }

    private void onVersionTooOld(string requiredVersion)
    {
        ConnectionService.ServerErrorMessage = "VERSION_TOO_OLD " + requiredVersion;
    }

    private void onMaintenanceMode(string message, long endTime, long actualTime)
    {
        ConnectionService.ServerErrorMessage = message;
    }

    private void onPlayerBanned(string reasonName, string reasonText, string reasonOther, int accountId)
    {
        ConnectionService.ServerErrorMessage = reasonText;
    }

    /// <summary>Asks the server for the player's messages (tournament results among them).</summary>
    public static void RequestGetMessages()
    {
        // The game's messages are tournament results (a TournamentEndMessage as JSON): each one is
        // kept in the saved profile, and the messages read are then deleted on the server.
        GetMessagesAsk getMessages = SocialSDK.Instance.CreateAsk<GetMessagesAsk>();
        getMessages.OnFinished += finished =>
        {
            if (!getMessages.Result_Succeded)
            {
                return;
            }
            for (int i = 0; i < getMessages.Result_Messages.Length; i++)
            {
                using (SCMessage message = getMessages.Result_Messages.GetArrayElementCopy(i))
                {
                    TournamentEndMessage tournamentResult = ReadTournamentEndMessage(message.Body);
                    if (tournamentResult != null)
                    {
                        GameData.Instance.AddTournamentEndMessage(tournamentResult);
                    }
                }
            }
            getMessages.Result_Messages.Dispose();
            GameData.Instance.savePlayerData();
            SocialSDK.Instance.CreateAsk<DeleteMessagesAsk>().StartExecution();
        };
        getMessages.StartExecution();
    }

    /// <summary>The tournament result a message's body holds (JSON), or null when it holds none.</summary>
    private static TournamentEndMessage ReadTournamentEndMessage(string body)
    {
        try
        {
            return JsonUtility.FromJson<TournamentEndMessage>(body);
        }
        catch (ArgumentException)
        {
            return null;
        }
    }

    /// <summary>Connects to the server again after a lost connection.</summary>
    public void StartReconnect()
    {
        SocialSDK.Instance.ManuallyReconnect();
    }

    /// <summary>The server's clock (UTC).</summary>
    public DateTime GetCurrentServerTime()
    {
        return Utils.getDateTimeFromTimestamp((long)SocialSDK.Instance.GetServerTime(false));
    }

    /// <summary>Stores the player's profile (Base64 text) on the server.</summary>
    public void UploadProfileToRemote(string profileData, Action onSuccess, Action onFailure)
    {
        // The profile is the account's data package.
        SendPackageStringAsk sendPackage = SocialSDK.Instance.CreateAsk<SendPackageStringAsk>();
        sendPackage.PackageContents = profileData;
        sendPackage.OnFinished += finished =>
        {
            if (sendPackage.Result_Succeded)
            {
                onSuccess();
            }
            else
            {
                onFailure();
            }
        };
        sendPackage.StartExecution();
    }

    /// <summary>Reads the player's profile (Base64 text, empty when none) from the server.</summary>
    public void DownloadRemoteProfile(Action<string> onSuccess, Action onFailure)
    {
        GetPackagesAsk getPackages = SocialSDK.Instance.CreateAsk<GetPackagesAsk>();
        getPackages.AccountIDs.Add(SocialSDK.Instance.AccountID);
        getPackages.OnFinished += finished =>
        {
            if (!getPackages.Result_Succeded)
            {
                onFailure();
                return;
            }
            string profile = string.Empty;
            using (DataArray<SCPackageData> packages = getPackages.Result_Packages)
            {
                if (packages.Length > 0)
                {
                    using (SCPackageData package = packages.GetArrayElementCopy(0))
                    {
                        profile = package.Package;
                    }
                }
            }
            onSuccess(profile);
        };
        getPackages.StartExecution();
    }

    /// <summary>The debug overlay's data, kept up to date by UpdateDebugInfo until unregistered.</summary>
    public void RegisterDebugInfo(SWIMDebugInfo debugInfo)
    {
        _debugInfo = debugInfo;
        SocialSDK.Instance.LogReceived -= AddDebugLogLine;
        SocialSDK.Instance.LogReceived += AddDebugLogLine;
    }

    public void UnregisterDebugInfo()
    {
        _debugInfo = null;
        SocialSDK.Instance.LogReceived -= AddDebugLogLine;
    }

    /// <summary>Reads the SDK's settings, ids, clock and connection into the debug overlay's data.</summary>
    public void UpdateDebugInfo()
    {
        if (_debugInfo == null)
        {
            return;
        }
        SocialSDK sdk = SocialSDK.Instance;
        if (sdk.Settings != null)
        {
            _debugInfo.UDID = sdk.Settings.UDID;
            _debugInfo.ServerAddress = sdk.Settings.ServerAddress;
            _debugInfo.ServerPort = sdk.Settings.ServerPort;
        }
        _debugInfo.AccountID = sdk.AccountID;
        _debugInfo.DeviceID = sdk.DeviceID.ToString();
        _debugInfo.ServerTime = GetCurrentServerTime();
        _debugInfo.SWIMConnectionState = sdk.ConnectionState.ToString();
        _debugInfo.LastSWIMSocialEvent = sdk.LastSocialEvent.ToString();
    }

    /// <summary>Keeps the SDK's log lines for the debug overlay, the newest MaxLogMessageCount of them.</summary>
    private void AddDebugLogLine(string line)
    {
        if (_debugInfo == null)
        {
            return;
        }
        _debugInfo.SWIMLog.Add(line);
        if (_debugInfo.SWIMLog.Count > _debugInfo.MaxLogMessageCount)
        {
            _debugInfo.SWIMLog.RemoveAt(0);
        }
    }

    /// <summary>Connection state and its events.</summary>
    public class SWIMConnectionService
    {
        /// <summary>Run when the server reports that the account logged in on another device.</summary>
        public Action LoginFromAnotherDevice;

        /// <summary>The last error message the server sent; null when none.</summary>
        public string ServerErrorMessage;
    }

    /// <summary>Login of the player's account.</summary>
    public class SWIMLoginService
    {
        /// <summary>The network type that Facebook identities are linked under on the server.</summary>
        private const byte FacebookNetworkType = 1;

        /// <summary>
        /// Signs in with a Facebook id: ContinueWithRemoteProfile checks in as the account linked to
        /// it (linking it to this device's account when none is); ContinueWithLocalProfile links it
        /// to the checked-in account, whose profile is kept.
        /// </summary>
        public void LoginWithFacebook(LoginType loginType, string facebookId)
        {
            if (loginType == LoginType.ContinueWithRemoteProfile)
            {
                SocialSDK.Instance.CheckInWithNetwork(FacebookNetworkType, facebookId, GameData.Instance.getPlayerName());
                return;
            }
            AddNetworkAsk addNetwork = SocialSDK.Instance.CreateAsk<AddNetworkAsk>();
            addNetwork.NetworkType = FacebookNetworkType;
            addNetwork.NetworkID = facebookId;
            addNetwork.StartExecution();
        }

        /// <summary>Logs in again from the start; onRestarted runs when done.</summary>
        public void Restart(Action onRestarted)
        {
            Action<EConnectionState, string, int> onState = null;
            onState = (state, line, code) =>
            {
                if (state == EConnectionState.CheckedIn)
                {
                    SocialSDK.Instance.ConnectionStateChanged -= onState;
                    if (onRestarted != null)
                    {
                        onRestarted();
                    }
                }
            };
            SocialSDK.Instance.ConnectionStateChanged += onState;
            SocialSDK.Instance.Stop();
            SocialSDK.Instance.Start(true);
        }
    }

    /// <summary>The server's message that a tournament round ended, with the player's result.</summary>
    [Serializable]
    public class TournamentEndMessage
    {
        /// <summary>Tournament id.</summary>
        public int tid;
        /// <summary>Message name.</summary>
        public string n;
        /// <summary>The player's best (zero-based) position.</summary>
        public int bp;
        /// <summary>The player's score value.</summary>
        public int sv;
        /// <summary>The tournament's custom configuration.</summary>
        public TournamentCustomConfig tcfg;
    }

    /// <summary>The game's configuration of a tournament.</summary>
    [Serializable]
    public class TournamentCustomConfig
    {
        /// <summary>One-based event level.</summary>
        public int eventLevel;
        /// <summary>Event type name: HORDE, VERSUS, BOSSFIGHT, ...</summary>
        public string eventType;
    }
}
