using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Swim.Social;
using UnityEngine;
using Xunit;

// The social SDK's lifecycle over its native stand-in: settings, connection, check-in, reconnection,
// critical errors, echo, profanity check, Redis, the clock, log lines and the live-object count.
public class CoreSdkTests : GameDataTest, System.IDisposable
{
    readonly SocialSDK sdk = SocialSDK.Instance;
    readonly List<EConnectionState> states = new List<EConnectionState>();

    public CoreSdkTests()
    {
        sdk.CleanUp();
        sdk.ConnectionStateChanged += OnState;
    }

    void OnState(EConnectionState state, string line, int code) { states.Add(state); }

    public new void Dispose()
    {
        // Later tests read the shipped server data.
        setenv("SWIM_SOCIAL_STANDIN_DATA", ScoreSdkTests.ShippedServerData(), 1);
        sdk.ConnectionStateChanged -= OnState;
        sdk.CleanUp();
        base.Dispose();
    }

    // The settings a scene's asset would hold.
    static ConfigurableSDKSettings Asset(bool silentReconnect = false)
    {
        var asset = ScriptableObject.CreateInstance<ConfigurableSDKSettings>();
        asset.AppId = 42;
        asset.ServerAddress = "localhost";
        asset.ServerPort = 7000;
        asset.GameVersion = "1.0";
        asset.SilentReconnectEnabled = silentReconnect;
        asset.QuickReconnectionsAmount = 2;
        asset.QuickReconnectionsPeriod = 60f;
        return asset;
    }

    // The stand-in reads its seed file from the process environment (native getenv).
    [DllImport("libc")] static extern int setenv(string name, string value, int overwrite);

    void Seed(string text)
    {
        string file = Path.Combine(SaveFolder, "seed.txt");
        Directory.CreateDirectory(SaveFolder);
        // The shipped server data stays: a part of the server that reads its seed first now finds it too.
        File.WriteAllText(file, File.ReadAllText(ScoreSdkTests.ShippedServerData()) + "\n" + text);
        setenv("SWIM_SOCIAL_STANDIN_DATA", file, 1);
    }

    void CheckedIn(ConfigurableSDKSettings asset = null)
    {
        sdk.Setup(asset ?? Asset());
        sdk.Start(true);
        EngineHost.Step(0.05f);
        Assert.Equal(EConnectionState.CheckedIn, sdk.ConnectionState);
    }

    AddNetworkAsk Link(string id, bool forceAdd = false, bool forceReplace = false)
    {
        var ask = sdk.CreateAsk<AddNetworkAsk>();
        ask.NetworkType = 1;
        ask.NetworkID = id;
        ask.ForceAdd = forceAdd;
        ask.ForceReplace = forceReplace;
        return ask;
    }

    T Run<T>(T ask) where T : Ask
    {
        ask.StartExecution();
        EngineHost.Step(0.05f);
        Assert.True(ask.IsFinished);
        return ask;
    }

    // Configured from the asset, the SDK connects and checks in (a new account named as asked)
    // from the frames' Tick; a lost connection stays down until reconnected by hand, and the
    // account checks in again.
    [Fact]
    public void Configure_Connect_CheckIn_Reconnect()
    {
        sdk.Setup(Asset());
        Assert.Equal(42, sdk.AppID);
        Assert.Equal("localhost", sdk.Settings.ServerAddress);
        sdk.Start(false);
        EngineHost.Step(0.05f);
        Assert.Equal(EConnectionState.Connected, sdk.ConnectionState);
        Assert.Equal(0, sdk.AccountID);

        sdk.CheckIn("Vega");
        EngineHost.Step(0.05f);
        Assert.Equal(new[] { EConnectionState.Connecting, EConnectionState.Connected, EConnectionState.CheckedIn }, states);
        int account = sdk.AccountID;
        Assert.NotEqual(0, account);
        Assert.NotEqual(0, sdk.DeviceID);
        Assert.Equal("Vega", sdk.UserName);

        sdk.OnInternetConnectionLost();
        TestScene.Run(1f);
        Assert.Equal(EConnectionState.Disconnected, sdk.ConnectionState);
        sdk.ManuallyReconnect();
        EngineHost.Step(0.05f);
        Assert.Equal(EConnectionState.CheckedIn, sdk.ConnectionState);
        Assert.Equal(account, sdk.AccountID);
    }

    // The asset's SilentReconnectEnabled reaches the SDK, which then reconnects
    // and checks in again by itself, using one of its quick reconnections.
    [Fact]
    public void SilentReconnect_FromTheAsset_ReconnectsByItself()
    {
        CheckedIn(Asset(silentReconnect: true));
        int account = sdk.AccountID;
        sdk.OnInternetConnectionLost();
        Assert.Equal(EConnectionState.Disconnected, sdk.ConnectionState);
        EngineHost.Step(0.05f);
        Assert.Equal(EConnectionState.CheckedIn, sdk.ConnectionState);
        Assert.Equal(account, sdk.AccountID);
        Assert.Equal(1, sdk.QuickReconnectionsLeft);
    }

    // A game older than the server's minimum version gets VersionTooOld and stays off until
    // the error is reset; a banned account's check-in gets PlayerBanned with the server's reasons.
    [Fact]
    public void CriticalErrors_VersionTooOld_And_Banned()
    {
        string required = null;
        Action<string> onVersion = v => required = v;
        sdk.VersionTooOld += onVersion;
        try
        {
            Seed("min_version 1.2\n");
            sdk.Setup(Asset());
            sdk.Start(true);
            EngineHost.Step(0.05f);
            Assert.Equal("1.2", required);
            Assert.True(sdk.HasCriticalError);
            Assert.Equal(EConnectionState.Disconnected, sdk.ConnectionState);
            Seed("");
            sdk.ManuallyReconnect();
            EngineHost.Step(0.05f);
            Assert.Equal(EConnectionState.Disconnected, sdk.ConnectionState);
            sdk.ResetCriticalErrorState();
            sdk.ManuallyReconnect();
            EngineHost.Step(0.05f);
            Assert.Equal(EConnectionState.CheckedIn, sdk.ConnectionState);
        }
        finally { sdk.VersionTooOld -= onVersion; }

        int account = sdk.AccountID;
        int bannedAccount = 0;
        string reason = null;
        Action<string, string, string, int> onBanned = (name, text, other, id) => { reason = name + " " + text; bannedAccount = id; };
        sdk.PlayerBanned += onBanned;
        try
        {
            Seed("banned " + account + " Cheating SpeedHack -\n");
            sdk.OnInternetConnectionLost();
            sdk.ManuallyReconnect();
            EngineHost.Step(0.05f);
            Assert.Equal("Cheating SpeedHack", reason);
            Assert.Equal(account, bannedAccount);
            Assert.Equal(EConnectionState.Disconnected, sdk.ConnectionState);
        }
        finally { sdk.PlayerBanned -= onBanned; }
    }

    // An account checked in from another device (settings naming another device) is taken
    // over; back as the first device, the SDK reports CheckInFromAnotherDevice with that device.
    [Fact]
    public void CheckInFromAnotherDevice_IsReportedToTheFirstDevice()
    {
        sdk.Setup(Asset());
        sdk.Start(false);
        EngineHost.Step(0.05f);
        string network = "fb-" + Guid.NewGuid().ToString("N");
        sdk.CheckInWithNetwork(1, network, "Vega");
        EngineHost.Step(0.05f);
        int firstDevice = sdk.DeviceID;
        int account = sdk.AccountID;

        var other = SDKSettingsData.Construct();
        Asset().FillSDKSettingsData(other);
        other.UDID = "another-device";
        Assert.True(sdk.ChangeSettings(other));
        EngineHost.Step(0.05f);
        sdk.CheckInWithNetwork(1, network, "");
        EngineHost.Step(0.05f);
        int secondDevice = sdk.DeviceID;
        Assert.NotEqual(firstDevice, secondDevice);
        Assert.Equal(account, sdk.AccountID);

        int reported = 0;
        Action<int> onAnother = d => reported = d;
        sdk.CheckInFromAnotherDevice += onAnother;
        try
        {
            var first = SDKSettingsData.Construct();
            Asset().FillSDKSettingsData(first);
            sdk.ChangeSettings(first);
            EngineHost.Step(0.05f);
        }
        finally { sdk.CheckInFromAnotherDevice -= onAnother; }
        Assert.Equal(secondDevice, reported);
        Assert.Equal(EConnectionState.Disconnected, sdk.ConnectionState);
    }

    // A network identity links to the checked-in account; a second one of the same type is a
    // duplicate unless replaced; another account's identity is a conflict; unlinking frees it.
    [Fact]
    public void AddNetwork_Duplicate_Conflict_Remove()
    {
        CheckedIn();
        int owner = sdk.AccountID;
        string first = "fb-" + Guid.NewGuid().ToString("N"), second = "fb-" + Guid.NewGuid().ToString("N");
        var add = Run(Link(first));
        Assert.Equal(AddNetworkAsk.CalledDelegateType.Complete, add.Result_CalledDelegateType);
        Assert.True(add.Result_Succeded);
        add = Run(Link(second));
        Assert.Equal(AddNetworkAsk.CalledDelegateType.FailedDuplicate, add.Result_CalledDelegateType);
        Assert.Equal(1, add.Result_DuplicateNetworkType);
        add = Run(Link(second, forceReplace: true));
        Assert.Equal(AddNetworkAsk.CalledDelegateType.Complete, add.Result_CalledDelegateType);
        Assert.Equal(1, sdk.GetNetworks().Length);

        sdk.CheckOut();
        sdk.CheckIn("Other");
        EngineHost.Step(0.05f);
        add = Run(Link(second));
        Assert.Equal(AddNetworkAsk.CalledDelegateType.FailedConflict, add.Result_CalledDelegateType);
        Assert.Equal((uint)owner, add.Result_ConflictedPlayer.AccountId);
        add = Run(Link(second, forceAdd: true));
        Assert.Equal(AddNetworkAsk.CalledDelegateType.Complete, add.Result_CalledDelegateType);

        var remove = sdk.CreateAsk<RemoveNetworkAsk>();
        remove.NetworkType = 1;
        remove.NetworkID = second;
        Assert.True(Run(remove).Result_Succeded);
        Assert.Equal(0, sdk.GetNetworks().Length);
    }

    // The server censors listed words (built-in or from the seed file) in any case.
    [Fact]
    public void ProfanityCheck_CensorsListedWords()
    {
        Seed("profanity zorg\n");
        CheckedIn();
        var check = sdk.CreateAsk<ProfanityCheckAsk>();
        check.Label = "name";
        check.StringToCheck = "Damn Zorgling";
        Run(check);
        Assert.Equal(EProfanityCheckResult.ContainsProfanity, check.Result_ProfanityCheckResult);
        Assert.Equal("**** ****ling", check.Result_CensoredString);
        Assert.Equal("name", check.Result_Label);

        check = sdk.CreateAsk<ProfanityCheckAsk>();
        check.StringToCheck = "Vega";
        Run(check);
        Assert.Equal(EProfanityCheckResult.Clean, check.Result_ProfanityCheckResult);
        Assert.Equal("Vega", check.Result_CensoredString);
    }

    // Redis commands run against the server's store: a hash is set and read back, and a
    // string command on it fails with an error code.
    [Fact]
    public void RedisCommand_SetsAndReadsAHash()
    {
        CheckedIn();
        string key = "player:" + sdk.AccountID;
        var set = sdk.RedisCommand(3, "HSET", key, "name", "Vega", "level", "3");
        EngineHost.Step(0.05f);
        Assert.True(set.Result_Status);
        Assert.Equal(new[] { "2" }, set.Result_Strings);
        var get = sdk.RedisCommand(3, "HGET", key, "name");
        var wrong = sdk.RedisCommand(3, "INCR", key);
        var otherStore = sdk.RedisCommand(4, "HGET", key, "name");
        EngineHost.Step(0.05f);
        Assert.Equal(new[] { "Vega" }, get.Result_Strings);
        Assert.False(wrong.Result_Status);
        Assert.Equal(3, wrong.Result_ErrorCode);
        Assert.Null(otherStore.Result_Strings);
    }

    // The server echoes the message and label while connected; before connecting it fails.
    [Fact]
    public void Echo_ComesBackWhileConnected()
    {
        sdk.Setup(Asset());
        var early = Run(sdk.CreateAsk<EchoAsk>());
        Assert.False(early.Result_Status);
        sdk.Start(false);
        EngineHost.Step(0.05f);
        var echo = sdk.CreateAsk<EchoAsk>();
        echo.Label = "ping";
        echo.Message = "hello server";
        Run(echo);
        Assert.True(echo.Result_Status);
        Assert.Equal("hello server", echo.Result_Message);
        Assert.Equal("ping", echo.Result_Label);
    }

    // The server's clock is known once connected; both clocks read the time now.
    [Fact]
    public void Clock_ServerTimeIsActualOnceConnected()
    {
        sdk.Setup(Asset());
        Assert.False(sdk.IsTimeActual());
        sdk.Start(false);
        EngineHost.Step(0.05f);
        Assert.True(sdk.IsTimeActual());
        ulong now = (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        Assert.InRange(sdk.GetServerTime(true), now - 2, now + 2);
        Assert.InRange(sdk.GetLocalTime(), now - 2, now + 2);
    }

    // The native log lines reach LogReceived from Tick; raising the level filters info lines.
    [Fact]
    public void LogLines_AreForwarded()
    {
        var lines = new List<string>();
        Action<string> onLog = lines.Add;
        sdk.LogReceived += onLog;
        try
        {
            sdk.Setup(Asset());
            sdk.Start(false);
            EngineHost.Step(0.05f);
            Assert.Contains("Setup: app 42, server localhost:7000, game version 1.0", lines);
            Assert.Contains(lines, l => l.StartsWith("Connection state 2: Connected"));
            lines.Clear();
            sdk.ChangeLogLevel(2);
            sdk.CheckIn("");
            EngineHost.Step(0.05f);
            Assert.Empty(lines);
        }
        finally { sdk.LogReceived -= onLog; }
    }

    // The native objects the managed side owns are counted until released.
    [Fact]
    public void LiveObjectCount_FallsBackAfterRelease()
    {
        CheckedIn();
        int before = BaseData.GetAllocatedDataCount();
        var settings = SDKSettingsData.Construct();
        var networks = sdk.GetNetworks();
        Assert.Equal(before + 2, BaseData.GetAllocatedDataCount());
        settings.Dispose();
        networks.Dispose();
        Assert.Equal(before, BaseData.GetAllocatedDataCount());
    }
}
