using System.Collections.Generic;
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

    T Run<T>(T ask) where T : Ask
    {
        ask.StartExecution();
        EngineHost.Step(0.05f);
        Assert.True(ask.IsFinished);
        return ask;
    }

    // A1: configured from the asset, the SDK connects and checks in (a new account named as asked)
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
}
