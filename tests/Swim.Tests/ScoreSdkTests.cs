using System;
using System.Collections.Generic;
using System.Linq;
using Swim.Social;
using UnityEngine;
using Xunit;

// Scores and boards, tournaments, remote configs and events through the social SDK and its native
// stand-in, with the server's seed data of stubs/SocialSDKWrapper/server-data.txt; and the start's live events.
public class ScoreSdkTests : GameDataTest
{
    // The native server reads its seed file once, on first use: the test run names the shipped one before any test,
    // in the process environment that the native side reads (Environment.SetEnvironmentVariable does not reach it).
    [System.Runtime.InteropServices.DllImport("libc")]
    static extern int setenv(string name, string value, int overwrite);

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void NameServerData()
    {
        // An overwrite flag of 0 keeps a value already present in the environment, so a run that
        // sets the variable beforehand can name another seed file.
        setenv("SWIM_SOCIAL_STANDIN_DATA", ShippedServerData(), 0);
    }

    // The shipped seed file, found by walking up from the test assembly.
    internal static string ShippedServerData()
    {
        // Climbs from the assembly's folder through each parent up to the root; the first folder
        // holding the file wins, and null is returned if none does.
        for (var dir = new System.IO.DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string file = System.IO.Path.Combine(dir.FullName, "stubs", "SocialSDKWrapper", "server-data.txt");
            if (System.IO.File.Exists(file)) return file;
        }
        return null;
    }

    // The SDK set up and checked in (as the game connects), ticked from the frames.
    static void CheckIn()
    {
        // An account id of 0 means not checked in. On first use the SDK is set up with null
        // settings and started; on later calls it is set up again with the settings it already
        // holds.
        if (SocialSDK.Instance.AccountID == 0)
        {
            SocialSDK.Instance.Setup((ConfigurableSDKSettings)null);
            SocialSDK.Instance.Start(true);
        }
        else
        {
            SocialSDK.Instance.Setup(SocialSDK.Instance.Settings);
        }
        // Steps at most 20 frames of 0.05 s, one second of engine time, and stops early once an
        // account id arrives.
        for (int i = 0; i < 20 && SocialSDK.Instance.AccountID == 0; i++) EngineHost.Step(0.05f);
        Assert.NotEqual(0, SocialSDK.Instance.AccountID);
    }

    static T Run<T>(T ask) where T : Ask
    {
        ask.StartExecution();
        // The answer comes from a later Tick: the callback the native side holds must outlive a collection.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        // Gives the answer up to 10 frames, half a second of engine time, before the assertion
        // fails.
        for (int i = 0; i < 10 && !ask.IsFinished; i++) EngineHost.Step(0.05f);
        Assert.True(ask.IsFinished);
        return ask;
    }

    static List<T> Read<T>(DataArray<T> array) where T : BaseData, new()
    {
        // Fetches each element from index 0 to Length-1 through GetArrayElementCopy and collects
        // them into a list.
        return Enumerable.Range(0, array.Length).Select(array.GetArrayElementCopy).ToList();
    }

    static List<uint> Accounts(GetScoresAsk ask, uint id)
    {
        // Picks the response whose Id matches the id the request was given (0 or 1 below) and
        // returns the account ids of the players on its first board.
        SCGetScoresResponse response = Read(ask.Result_ScoreResponses).Single(r => r.Id == id);
        return Read(Read(response.GetBoardsCopy())[0].GetPlayerDataCopy()).Select(p => p.AccountId).ToList();
    }

    static LeaderboardController Controller()
    {
        return new GameObject("LeaderboardController").AddComponent<LeaderboardController>();
    }

    [Fact]
    public void ScoresSubmittedRankOnTheBoardReadByRangePlayerPositionsAndFriends()
    {
        CheckIn();
        LeaderboardController controller = Controller();
        uint me = (uint)SocialSDK.Instance.AccountID;
        bool stored = false;
        controller.setScore(900, 4500, ok => stored = ok);
        TestScene.Run(0.2f);
        Assert.True(stored);

        // Board 900 ranks the highest first: 5200 (Vega), 4500 (the player), 4100, 3000; a lower score keeps the best.
        controller.setScore(900, 10, ok => stored = ok);
        List<PlayerRecord> top = null;
        PlayerRecord mine = null;
        // A range from 0 to 3 yields three records, the top three of the board.
        controller.getScores(900, 0, 3, (ok, records) => top = ok ? records : null);
        // The player's own entry carries their rank, which is 1 because Vega's 5200 beats the kept
        // 4500.
        controller.getPlayerScore(900, (ok, record) => mine = record);
        TestScene.Run(0.2f);
        Assert.Equal(new[] { 1001u, me, 1002u }, top.Select(r => r.AccountId));
        Assert.Equal(new[] { 0, 1, 2 }, top.Select(r => r.Position));
        Assert.Equal(new[] { 5200, 4500, 4100 }, top.Select(r => r.Score));
        Assert.Equal("Vega", top[0].Name);
        Assert.Equal(new[] { false, true, false }, top.Select(r => r.IsPlayer));
        Assert.Equal(1, mine.Position);

        GetScoresAsk ask = SocialSDK.Instance.CreateAsk<GetScoresAsk>();
        // Request 0 asks board 900 for positions "0" and "3", the first and fourth entries, which
        // are accounts 1001 and 1003.
        ask.RequestCollection.RequestPositions(0, new[] { "0", "3" }, new[] { 900 });
        // Request 1 asks for the scores of the player's friends on board 900, and the player's own
        // account is among them.
        ask.RequestCollection.RequestFriends(1, new[] { 900 });
        Run(ask);
        Assert.True(ask.Result_Status);
        Assert.Equal(new[] { 1001u, 1003u }, Accounts(ask, 0));
        Assert.Contains(me, Accounts(ask, 1));
        // The players map holds the names of the accounts that appear in the answers.
        Assert.Equal("Lyra", ask.Result_PlayersMap.SearchForAccountId(1003).PlayerName);
    }

    [Fact]
    public void AScoreForABoardTheServerDoesNotKeepIsNotStored()
    {
        CheckIn();
        bool? stored = null;
        // Board 12345 is not in the server's data, so the callback reports false.
        Controller().setScore(12345, 100, ok => stored = ok);
        TestScene.Run(0.2f);
        Assert.False(stored);
    }

    [Fact]
    public void TournamentsListedJoinedInALeagueRoomAndFoundAsThePlayers()
    {
        CheckIn();
        LeaderboardController controller = Controller();
        List<TournamentData> running = null;
        controller.GetTournaments((ok, list) => running = list);
        TestScene.Run(0.2f);
        // Tournament 3 is missing from the running list; it is only found among the future
        // tournaments below.
        Assert.Equal(new[] { 1, 2, 4, 5 }, running.Select(t => t.TournamentId));
        Assert.Equal(new[] { 101, 102, 103, 104, 105 }, running[0].LeagueIds);
        Assert.Equal(86400, running[0].Duration);
        Assert.Equal(new[] { 1, 2, 4, 5 }, running.Select(t => t.Group));

        ListFutureTournamentsAsk future = SocialSDK.Instance.CreateAsk<ListFutureTournamentsAsk>();
        future.Amount = 5;
        Assert.Equal(new[] { 3 }, Read(Run(future).Result_Tournaments).Select(t => t.Id));

        int before = 0, joined = 0, after = 0;
        // Before joining, -1 means the player has no board in tournament 2. Joining league 202
        // gives a positive board id, and the later lookup returns that same id.
        controller.GetLeaderboardId(2, (ok, id) => before = id);
        TestScene.Run(0.2f);
        controller.JoinTournament(2, 202, (ok, id) => joined = id);
        TestScene.Run(0.2f);
        controller.GetLeaderboardId(2, (ok, id) => after = id);
        TestScene.Run(0.2f);
        Assert.Equal(-1, before);
        Assert.True(joined > 0);
        Assert.Equal(joined, after);

        GetPlayerTournamentsAsk mine = Run(SocialSDK.Instance.CreateAsk<GetPlayerTournamentsAsk>());
        SCTournamentData room = Read(mine.Result_Tournaments).Single();
        Assert.Equal(new[] { 2, 202, joined }, new[] { room.Id, room.LeagueId, room.BoardId });
        // The room lasts exactly the tournament's 86400 s duration from its start.
        Assert.Equal(room.RoomStartTime + 86400, room.RoomEndTime);

        GetTournamentAsk byId = SocialSDK.Instance.CreateAsk<GetTournamentAsk>();
        byId.TournamentID = 3;
        Run(byId);
        Assert.Equal("BossFight", byId.Result_Tournament.Name);
        Assert.Equal(301, byId.Result_Tournament.GetLeagueAtIndex(0).Id);
    }

    [Fact]
    public void JoiningALeagueTheTournamentHasNotFails()
    {
        CheckIn();
        bool? ok = null;
        int board = 0;
        // League 999 is not among tournament 1's leagues 101 to 105, so the join fails and -1
        // comes back as the board id.
        Controller().JoinTournament(1, 999, (success, id) => { ok = success; board = id; });
        TestScene.Run(0.2f);
        Assert.False(ok);
        Assert.Equal(-1, board);
    }

    [Fact]
    public void RemoteConfigsAndEventsComeFromTheServer()
    {
        // The ask is created and filled before checking in and only run afterwards; "Unknown" gets
        // no answer, so a single config comes back.
        GetConfigsAsk configs = SocialSDK.Instance.CreateAsk<GetConfigsAsk>();
        configs.Names.Add("Unknown");
        configs.Names.Add("RankLevels");
        CheckIn();
        Run(configs);
        SCConfigsTypeMap config = Read(configs.Result_Configs).Single();
        Assert.Equal("RankLevels", config.Type);
        Assert.Equal("{\"rankPoints\":[100,300,600,1000]}", config.Config);
        // The MD5 of the config's ASCII text, as lowercase hex without dashes, must equal the hash
        // the server sent.
        string md5 = BitConverter.ToString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.ASCII.GetBytes(config.Config))).Replace("-", "").ToLowerInvariant();
        Assert.Equal(md5, config.MD5);

        GetEventsAsk events = SocialSDK.Instance.CreateAsk<GetEventsAsk>();
        // Events up to an hour from now are asked for, and the seed data yields just one.
        events.EndTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600;
        SCEventData sale = Read(Run(events).Result_Events).Single();
        Assert.Equal("WeekendSale", sale.Name);
        Assert.Equal("{\"discount\":20}", sale.Config);
    }

    [Fact]
    public void AnEventsAnswerNoAskWaitsForIsLoggedUnderItsOwnCallback()
    {
        CheckIn();
        var log = new System.IO.StringWriter();
        var console = Console.Out;
        Console.SetOut(log);
        try
        {
            // Built with new instead of CreateAsk, this ask has nothing waiting for its answer, so
            // the answer only produces a log line on Console.
            new GetEventsAsk().StartExecution();
            TestScene.Run(0.1f);
        }
        finally { Console.SetOut(console); }
        Assert.Contains("Callback_OnGetEventsComplete: Ask not found", log.ToString());
    }

    [Fact]
    public void RankPointsReachingTheServersNextRankLevelShowTheRankUpPopupOnce()
    {
        CheckIn();
        GameObject core = new GameObject("GameCore");
        core.AddComponent<GameData>();
        Controller();
        // These frames let the controller bring in the server's rank levels. At 90 points the
        // level is 1; adding 20 makes 110, which passes the first threshold of 100 and gives level
        // 2. The popup flag reads true once and is then cleared.
        TestScene.Run(0.2f);
        GameData.Instance.addPlayerRankPoints(90);
        Assert.Equal(1, GameData.Instance.getPlayerRankLevel());
        Assert.False(GameData.Instance.shouldShowRankUpPopup());
        GameData.Instance.addPlayerRankPoints(20);
        Assert.Equal(2, GameData.Instance.getPlayerRankLevel());
        Assert.True(GameData.Instance.shouldShowRankUpPopup());
        Assert.False(GameData.Instance.shouldShowRankUpPopup());
    }

    // The start's SWIMManager connects and checks in with its settings asset; the live events' tournament request
    // comes back from the server; the login restart (after a login from another device) checks in again.
    [Fact]
    public void TheStartConnectsAndItsLiveEventsTournamentRequestComesBackFromTheServer()
    {
        // Stopping the SDK first leaves the connecting and check-in to the start's SWIMManager.
        SocialSDK.Instance.Stop();
        Program.CreateFirstScene();
        // A live event that ended before the start: its progress is cleared when the tournaments come back.
        GameData.Instance.setLiveEventEndTimestamp(Utils.getSystemTimestamp() - 60);
        // A zero-length step runs the new scene's first frame before the timed frames.
        EngineHost.Step(0f);
        TestScene.Run(0.3f);
        Assert.True(SWIMManager.IsInitialized);
        Assert.Equal(EConnectionState.CheckedIn, SocialSDK.Instance.ConnectionState);
        Assert.Equal(0, GameData.Instance.getLiveEventEndTimestamp());

        bool restarted = false;
        // The restart checks in again and runs the callback once it is done.
        SWIMManager.Instance.LoginService.Restart(() => restarted = true);
        TestScene.Run(0.2f);
        Assert.True(restarted);
        Assert.Equal(EConnectionState.CheckedIn, SocialSDK.Instance.ConnectionState);
    }
}
