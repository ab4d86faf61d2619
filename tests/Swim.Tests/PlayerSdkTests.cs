using System;
using Swim.Social;
using UnityEngine;
using Xunit;

// Players over the social SDK's native stand-in: network links, name, state, custom data and
// lookup, data packages (the game's profile upload and download), friends, messages. The second
// player of a test is a second check-in on this device.
public class PlayerSdkTests : GameDataTest, IDisposable
{
    readonly SocialSDK sdk = SocialSDK.Instance;

    public PlayerSdkTests()
    {
        sdk.CleanUp();
        var asset = ScriptableObject.CreateInstance<ConfigurableSDKSettings>();
        asset.AppId = 42;
        asset.ServerAddress = "localhost";
        asset.GameVersion = "1.0";
        sdk.Setup(asset);
        sdk.Start(true);
        EngineHost.Step(0.05f);
        Assert.Equal(EConnectionState.CheckedIn, sdk.ConnectionState);
    }

    public new void Dispose()
    {
        sdk.CleanUp();
        base.Dispose();
    }

    // A new player checked in on this device, linked to a Facebook id (network) to come back with.
    int NewPlayer(string name, out string network)
    {
        network = "fb-" + Guid.NewGuid().ToString("N");
        sdk.CheckOut();
        sdk.CheckInWithNetwork(1, network, name);
        EngineHost.Step(0.05f);
        Assert.Equal(EConnectionState.CheckedIn, sdk.ConnectionState);
        return sdk.AccountID;
    }

    void ComeBack(string network)
    {
        sdk.CheckOut();
        sdk.CheckInWithNetwork(1, network, "");
        EngineHost.Step(0.05f);
    }

    T Run<T>(T ask) where T : Ask
    {
        ask.StartExecution();
        Assert.False(ask.IsFinished);
        EngineHost.Step(0.05f);
        Assert.True(ask.IsFinished);
        return ask;
    }

    static SCPlayerData Find(DataArray<SCPlayerData> players, int account)
    {
        for (int i = 0; i < players.Length; i++)
        {
            SCPlayerData player = players.GetArrayElementCopy(i);
            if (player.AccountId == (uint)account) return player;
            player.Dispose();
        }
        return null;
    }

    [Serializable]
    public class Look { public int level; public string ship; }

    // The player's name, state and custom data are kept by the server; another player looks
    // them up by account id or by linked network id (each player once, unknown ids left out), with
    // presence and network links.
    [Fact]
    public void NameStateCustomData_AndPlayerLookup()
    {
        int ann = NewPlayer("Ann", out string annNetwork);
        var name = sdk.CreateAsk<SetNameAsk>();
        name.NewName = "Annika";
        var state = sdk.CreateAsk<SetStateAsk>();
        state.Label = "state";
        state.NewState = "racing";
        var custom = sdk.CreateAsk<SetCustomDataAsk<Look>>();
        custom.CustomData = new Look { level = 7, ship = "Vega" };
        Assert.True(Run(name).Result_Succeded);
        Assert.True(Run(state).Result_Succeded);
        Assert.Equal("state", state.Result_Label);
        Assert.True(Run(custom).Result_Succeded);

        int bea = NewPlayer("Bea", out _);
        var lookup = sdk.CreateAsk<GetPlayerDataAsk>();
        lookup.AccountIDs.Add(bea);
        lookup.AccountIDs.Add(bea);
        lookup.AccountIDs.Add(999999);
        lookup.Networks = SCNetworkData.ConstructArray(1);
        using (var network = SCNetworkData.Construct())
        {
            network.NetworkType = 1;
            network.NetworkId = annNetwork;
            lookup.Networks.CopyElementToArray(network);
        }
        Run(lookup);
        Assert.True(lookup.Result_Succeded);
        Assert.Equal(2, lookup.Result_Players.Length);
        using (SCPlayerData found = Find(lookup.Result_Players, ann))
        using (DataArray<SCNetworkData> networks = found.GetNetworksMapCopy())
        using (SCNetworkData link = networks.GetArrayElementCopy(0))
        {
            Assert.Equal("Annika", found.PlayerName);
            Assert.Equal("racing", found.State);
            Assert.Equal(7, JsonUtility.FromJson<Look>(found.CustomData).level);
            Assert.False(found.IsPresent);
            Assert.Equal(annNetwork, link.NetworkId);
        }
        using (SCPlayerData self = Find(lookup.Result_Players, bea))
        {
            Assert.Equal("Bea", self.PlayerName);
            Assert.True(self.IsPresent);
        }
    }

    // Before a check-in the server answers every player request unsuccessful, with no data.
    [Fact]
    public void Requests_BeforeCheckIn_Fail()
    {
        sdk.CheckOut();
        var name = sdk.CreateAsk<SetNameAsk>();
        name.NewName = "Nobody";
        var friends = sdk.CreateAsk<GetFriendsAsk>();
        var messages = sdk.CreateAsk<GetMessagesAsk>();
        Assert.False(Run(name).Result_Succeded);
        Assert.False(Run(friends).Result_Succeded);
        Assert.Equal(0, friends.Result_Friends.Length);
        Assert.False(Run(messages).Result_Succeded);
    }

    // The game uploads its saved profile as the account's data package and downloads it back
    // (SWIMManager, as the SWIM debug overlay calls it); another account gets its own package or
    // none, and GetPackages fetches several accounts' packages at once.
    [Fact]
    public void Profile_UploadAndDownload_ThroughPackages()
    {
        new GameObject("GameCore").AddComponent<GameData>();
        var manager = new GameObject("SWIMManager").AddComponent<SWIMManager>();
        int ann = NewPlayer("Ann", out string annNetwork);
        string profile = GameData.Instance.getPlayerDataAsBase64();
        bool uploaded = false;
        manager.UploadProfileToRemote(profile, () => uploaded = true, () => { });
        EngineHost.Step(0.05f);
        Assert.True(uploaded);

        string downloaded = null;
        manager.DownloadRemoteProfile(p => downloaded = p, () => { });
        EngineHost.Step(0.05f);
        Assert.Equal(profile, downloaded);

        int bea = NewPlayer("Bea", out _);
        manager.DownloadRemoteProfile(p => downloaded = p, () => { });
        EngineHost.Step(0.05f);
        Assert.Equal("", downloaded);
        var send = sdk.CreateAsk<SendPackageStringAsk>();
        send.PackageContents = "bea's";
        Assert.True(Run(send).Result_Succeded);

        var both = sdk.CreateAsk<GetPackagesAsk>();
        both.AccountIDs.Add(ann);
        both.AccountIDs.Add(bea);
        Run(both);
        Assert.Equal(2, both.Result_Packages.Length);
        using (SCPackageData first = both.Result_Packages.GetArrayElementCopy(0))
        using (SCPackageData second = both.Result_Packages.GetArrayElementCopy(1))
        {
            Assert.Equal((uint)ann, first.AccountId);
            Assert.Equal(profile, first.Package);
            Assert.Equal((uint)bea, second.AccountId);
            Assert.Equal("bea's", second.Package);
        }

        sdk.CheckOut();
        bool failed = false;
        manager.DownloadRemoteProfile(p => { }, () => failed = true);
        EngineHost.Step(0.05f);
        Assert.True(failed);
    }

    // A player adds friends by account id and by linked network id (both ways: the friend sees
    // them too) with their name, presence and state; removing one ends it for both.
    [Fact]
    public void Friends_AddGetRemove_WithPresence()
    {
        int bea = NewPlayer("Bea", out string beaNetwork);
        var state = sdk.CreateAsk<SetStateAsk>();
        state.NewState = "in base";
        Run(state);
        int cid = NewPlayer("Cid", out string cidNetwork);
        int ann = NewPlayer("Ann", out string annNetwork);

        var add = sdk.CreateAsk<AddFriendsAsk>();
        add.Label = "invite";
        add.AccountIDs.Add(bea);
        add.AccountIDs.Add(ann);
        add.Networks = SCNetworkData.ConstructArray(1);
        using (var network = SCNetworkData.Construct())
        {
            network.NetworkType = 1;
            network.NetworkId = cidNetwork;
            add.Networks.CopyElementToArray(network);
        }
        Run(add);
        Assert.True(add.Result_Succeded);
        Assert.Equal("invite", add.Result_Label);
        Assert.Equal(2, add.Result_Friends.Length);

        var friends = Run(sdk.CreateAsk<GetFriendsAsk>());
        Assert.Equal(2, friends.Result_Friends.Length);
        using (SCPlayerData friend = Find(friends.Result_Friends, bea))
        {
            Assert.Equal("Bea", friend.PlayerName);
            Assert.Equal("in base", friend.State);
            Assert.False(friend.IsPresent);
        }

        var remove = sdk.CreateAsk<RemoveFriendsAsk>();
        remove.AccountIDs.Add(cid);
        Assert.True(Run(remove).Result_Succeded);

        ComeBack(beaNetwork);
        friends = Run(sdk.CreateAsk<GetFriendsAsk>());
        using (SCPlayerData friend = Find(friends.Result_Friends, ann))
        {
            Assert.Equal(1, friends.Result_Friends.Length);
            Assert.Equal("Ann", friend.PlayerName);
        }
        ComeBack(cidNetwork);
        Assert.Equal(0, Run(sdk.CreateAsk<GetFriendsAsk>()).Result_Friends.Length);
    }

    // Messages sent to accounts and to friends wait, durable ones only, in the recipient's
    // inbox with sender, title, body and time; deleting removes those fetched. A message to the
    // checked-in player also reaches the SDK's message listener. An unknown recipient fails the
    // sending, and nothing is sent.
    [Fact]
    public void Messages_SendFetchDelete()
    {
        int bea = NewPlayer("Bea", out string beaNetwork);
        int ann = NewPlayer("Ann", out _);
        var befriend = sdk.CreateAsk<AddFriendsAsk>();
        befriend.AccountIDs.Add(bea);
        Run(befriend);

        var toMany = sdk.CreateAsk<SendMessagesToMany>();
        toMany.AccountIDs.Add(bea);
        toMany.AddMesage("duel", "rematch?", true);
        toMany.AddMesage("ping", "not kept", false);
        Assert.True(Run(toMany).Result_Succeded);
        var toFriends = sdk.CreateAsk<SendMessagesToFriends>();
        toFriends.AddMesage("news", "new record", true);
        Assert.True(Run(toFriends).Result_Succeded);
        var toUnknown = sdk.CreateAsk<SendMessagesToMany>();
        toUnknown.AccountIDs.Add(bea);
        toUnknown.AccountIDs.Add(999999);
        toUnknown.AddMesage("lost", "never", true);
        Assert.False(Run(toUnknown).Result_Succeded);

        ComeBack(beaNetwork);
        var inbox = Run(sdk.CreateAsk<GetMessagesAsk>());
        Assert.True(inbox.Result_Succeded);
        Assert.Equal(2, inbox.Result_Messages.Length);
        using (SCMessage first = inbox.Result_Messages.GetArrayElementCopy(0))
        using (SCMessage second = inbox.Result_Messages.GetArrayElementCopy(1))
        {
            Assert.Equal((uint)ann, first.AccountId);
            Assert.Equal("duel", first.Title);
            Assert.Equal("rematch?", first.Body);
            Assert.True(first.IsDurable);
            Assert.InRange((long)first.TimeStamp, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            Assert.Equal("new record", second.Body);
            Assert.NotEqual(first.Id, second.Id);
        }

        SCMessage pushed = null;
        Action<SCMessage> onMessage = m => pushed = m;
        sdk.MessageReceived += onMessage;
        try
        {
            var toSelf = sdk.CreateAsk<SendMessagesToMany>();
            toSelf.AccountIDs.Add(bea);
            toSelf.AddMesage("note", "after fetch", true);
            Run(toSelf);
            Assert.Equal("after fetch", pushed.Body);
        }
        finally { sdk.MessageReceived -= onMessage; pushed?.Dispose(); }

        Assert.True(Run(sdk.CreateAsk<DeleteMessagesAsk>()).Result_Succeded);
        inbox = Run(sdk.CreateAsk<GetMessagesAsk>());
        using (SCMessage left = inbox.Result_Messages.GetArrayElementCopy(0))
        {
            Assert.Equal(1, inbox.Result_Messages.Length);
            Assert.Equal("after fetch", left.Body);
        }
    }

    // In the game: SWIMManager.RequestGetMessages keeps each tournament result the server sent
    // in the saved profile (for the live events' results) and deletes it on the server.
    [Fact]
    public void RequestGetMessages_KeepsTournamentResults()
    {
        new GameObject("GameCore").AddComponent<GameData>();
        int ann = NewPlayer("Ann", out _);
        var result = new SWIMManager.TournamentEndMessage { tid = 12, n = "Horde week", bp = 0, sv = 340, tcfg = new SWIMManager.TournamentCustomConfig { eventLevel = 2, eventType = "HORDE" } };
        var send = sdk.CreateAsk<SendMessagesToMany>();
        send.AccountIDs.Add(ann);
        send.AddMesage("tournament", JsonUtility.ToJson(result), true);
        Run(send);

        SWIMManager.RequestGetMessages();
        EngineHost.Step(0.05f);
        EngineHost.Step(0.05f);
        Assert.True(GameData.Instance.hasNewTournamentMessageArrived());
        SWIMManager.TournamentEndMessage kept = GameData.Instance.GetTournamentEndMessages()[0];
        Assert.Equal(12, kept.tid);
        Assert.Equal(340, kept.sv);
        Assert.Equal("HORDE", kept.tcfg.eventType);
        Assert.Equal(0, Run(sdk.CreateAsk<GetMessagesAsk>()).Result_Messages.Length);
    }
}
