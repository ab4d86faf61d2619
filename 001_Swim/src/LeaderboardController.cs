using System;
using System.Collections.Generic;
using Swim.Social;
using UnityEngine;

/// <summary>
/// Persistent manager of the leaderboards and tournaments kept by the social server. Requests
/// go through the social SDK's asks and answer through their callbacks (success first).
/// </summary>
public class LeaderboardController : MonoBehaviour
{
    private static LeaderboardController instance = null;

    public static LeaderboardController Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>When true, screens show made-up players instead of asking the server.</summary>
    public static bool UseFakeData;

    private void Awake()
    {
        // The first instance wins and survives scene loads; any later copy destroys itself.
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            requestRankLevels();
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

    /// <summary>The running tournaments.</summary>
    public void GetTournaments(Action<bool, List<TournamentData>> onCompleted)
    {
        ListTournamentsAsk ask = SocialSDK.Instance.CreateAsk<ListTournamentsAsk>();
        ask.OnFinished += finished =>
        {
            List<TournamentData> tournaments = new List<TournamentData>();
            using (DataArray<SCTournamentData> list = ask.Result_Tournaments)
            {
                int count = list.Length;
                for (int i = 0; i < count; i++)
                {
                    using (SCTournamentData tournament = list.GetArrayElementCopy(i))
                    {
                        tournaments.Add(toTournamentData(tournament));
                    }
                }
            }
            onCompleted(ask.Result_Succeded, tournaments);
        };
        ask.StartExecution();
    }

    /// <summary>
    /// A round lasts the tournament's room time span (the whole tournament when it has none); the
    /// group is the tournament's "Group" configuration value, 0 when it has none.
    /// </summary>
    private static TournamentData toTournamentData(SCTournamentData tournament)
    {
        TournamentData data = new TournamentData();
        data.TournamentId = tournament.Id;
        data.StartTime = tournament.StartTime;
        data.Duration = tournament.RoomTimeSpan > 0 ? tournament.RoomTimeSpan : tournament.EndTime - tournament.StartTime;
        data.LeagueIds = new int[tournament.LeaguesCount];
        for (int i = 0; i < data.LeagueIds.Length; i++)
        {
            data.LeagueIds[i] = tournament.GetLeagueAtIndex(i).Id;
        }
        if (tournament.HasConfigKey("Group"))
        {
            int.TryParse(tournament.GetConfigValue("Group"), out data.Group);
        }
        return data;
    }

    /// <summary>Joins the tournament in the given league; answers the player's board id.</summary>
    public void JoinTournament(int tournamentId, int leagueId, Action<bool, int> onCompleted)
    {
        JoinTournamentAsk ask = SocialSDK.Instance.CreateAsk<JoinTournamentAsk>();
        ask.TournamentID = tournamentId;
        ask.LeagueID = leagueId;
        ask.OnFinished += finished => onCompleted(ask.Result_Succeded, readBoardId(ask.Result_Tournament));
        ask.StartExecution();
    }

    /// <summary>The id of the player's board in the tournament; -1 while the player has not joined this round.</summary>
    public void GetLeaderboardId(int tournamentId, Action<bool, int> onCompleted)
    {
        GetTournamentAsk ask = SocialSDK.Instance.CreateAsk<GetTournamentAsk>();
        ask.TournamentID = tournamentId;
        ask.OnFinished += finished => onCompleted(ask.Result_Succeded, readBoardId(ask.Result_Tournament));
        ask.StartExecution();
    }

    private static int readBoardId(SCTournamentData tournament)
    {
        using (tournament)
        {
            return tournament.IsInvalid ? -1 : tournament.BoardId;
        }
    }

    /// <summary>The player's record on the board; null when the player has no score on it.</summary>
    public void getPlayerScore(int leaderboardId, Action<bool, PlayerRecord> onCompleted)
    {
        GetScoresAsk ask = SocialSDK.Instance.CreateAsk<GetScoresAsk>();
        ask.RequestCollection.RequestPlayer(0, new int[] { leaderboardId });
        ask.OnFinished += finished =>
        {
            List<PlayerRecord> records = readRecords(ask, 0, 0);
            disposeAnswer(ask);
            onCompleted(ask.Result_Status, records.Count > 0 ? records[0] : null);
        };
        ask.StartExecution();
    }

    /// <summary>The records of the board from position start up to (not including) position end.</summary>
    public void getScores(int leaderboardId, int start, int end, Action<bool, List<PlayerRecord>> onCompleted)
    {
        GetScoresAsk ask = SocialSDK.Instance.CreateAsk<GetScoresAsk>();
        ask.RequestCollection.RequestRange(0, start.ToString(), (end - start).ToString(), new int[] { leaderboardId });
        // The player's own row tells which record is the player's.
        ask.RequestCollection.RequestPlayer(1, new int[] { leaderboardId });
        ask.OnFinished += finished =>
        {
            List<PlayerRecord> records = readRecords(ask, 0, 1);
            disposeAnswer(ask);
            onCompleted(ask.Result_Status, records);
        };
        ask.StartExecution();
    }

    /// <summary>
    /// The rows of the answer to request id rangeId, named from the answer's players; a row is the
    /// player's when it is the row of request id playerId.
    /// </summary>
    private static List<PlayerRecord> readRecords(GetScoresAsk ask, uint rangeId, uint playerId)
    {
        List<PlayerRecord> records = new List<PlayerRecord>();
        List<SCBoardPlayer> rows = readRows(ask.Result_ScoreResponses, rangeId);
        List<SCBoardPlayer> playerRows = rangeId == playerId ? rows : readRows(ask.Result_ScoreResponses, playerId);
        uint playerAccount = playerRows.Count > 0 ? playerRows[0].AccountId : 0;
        for (int i = 0; i < rows.Count; i++)
        {
            PlayerRecord record = new PlayerRecord();
            record.AccountId = rows[i].AccountId;
            record.Position = (int)rows[i].Position;
            record.Score = (int)rows[i].ScoreValue;
            record.IsPlayer = playerRows.Count > 0 && record.AccountId == playerAccount;
            using (SCPlayerData player = ask.Result_PlayersMap.SearchForAccountId((int)record.AccountId))
            {
                record.Name = player.PlayerName;
            }
            records.Add(record);
        }
        foreach (SCBoardPlayer row in rows)
        {
            row.Dispose();
        }
        foreach (SCBoardPlayer row in playerRows)
        {
            row.Dispose();
        }
        return records;
    }

    private static void disposeAnswer(GetScoresAsk ask)
    {
        ask.RequestCollection.Dispose();
        ask.Result_PlayersMap.Dispose();
        ask.Result_ScoreResponses.Dispose();
    }

    /// <summary>The rows of the first board in the answer to request id.</summary>
    private static List<SCBoardPlayer> readRows(DataArray<SCGetScoresResponse> responses, uint id)
    {
        List<SCBoardPlayer> rows = new List<SCBoardPlayer>();
        int count = responses.Length;
        for (int i = 0; i < count; i++)
        {
            using (SCGetScoresResponse response = responses.GetArrayElementCopy(i))
            using (DataArray<SCBoardData> boards = response.GetBoardsCopy())
            {
                if (response.Id != id || boards.Length == 0)
                {
                    continue;
                }
                using (SCBoardData board = boards.GetArrayElementCopy(0))
                using (DataArray<SCBoardPlayer> players = board.GetPlayerDataCopy())
                {
                    int playerCount = players.Length;
                    for (int p = 0; p < playerCount; p++)
                    {
                        rows.Add(players.GetArrayElementCopy(p));
                    }
                }
            }
        }
        return rows;
    }

    /// <summary>Sends the player's score to the board (the board keeps the player's best).</summary>
    public void setScore(int leaderboardId, int score, Action<bool> onCompleted)
    {
        SetSingleScoreAsk ask = SocialSDK.Instance.CreateAsk<SetSingleScoreAsk>();
        ask.BoardKey = (uint)leaderboardId;
        ask.Score = (uint)score;
        ask.OnFinished += finished =>
        {
            bool stored = false;
            using (DataArray<SCAddScoreData> scores = ask.Result_Scores)
            {
                if (ask.Result_Succeded && scores.Length > 0)
                {
                    using (SCAddScoreData result = scores.GetArrayElementCopy(0))
                    {
                        stored = result.IsOk;
                    }
                }
            }
            onCompleted(stored);
        };
        ask.StartExecution();
    }

    /// <summary>
    /// The player's rank level for a number of rank points: 1, and one more for each threshold of the
    /// server's "RankLevels" configuration that the points reach.
    /// </summary>
    public static int getRankLevel(int rankPoints)
    {
        int level = 1;
        for (int i = 0; i < _rankLevelPoints.Length; i++)
        {
            if (rankPoints >= _rankLevelPoints[i])
            {
                level++;
            }
        }
        return level;
    }

    /// <summary>The server's "RankLevels" configuration: the rank points that reach levels 2, 3, ...</summary>
    [Serializable]
    private class RankLevelsConfig
    {
        public int[] rankPoints;
    }

    private static int[] _rankLevelPoints = new int[0];

    private void requestRankLevels()
    {
        GetConfigsAsk ask = SocialSDK.Instance.CreateAsk<GetConfigsAsk>();
        ask.Names.Add("RankLevels");
        ask.OnFinished += finished =>
        {
            using (DataArray<SCConfigsTypeMap> configs = ask.Result_Configs)
            {
                if (ask.Result_Succeded && configs.Length > 0)
                {
                    using (SCConfigsTypeMap config = configs.GetArrayElementCopy(0))
                    {
                        RankLevelsConfig levels = config.GetConfigAsObject<RankLevelsConfig>();
                        if (levels != null && levels.rankPoints != null)
                        {
                            _rankLevelPoints = levels.rankPoints;
                        }
                    }
                }
            }
        };
        ask.StartExecution();
    }

    /// <summary>
    /// The rewards of a tournament league at an event level (both zero-based), read from the
    /// live events remote configuration.
    /// </summary>
    public List<TournamentReward> getTournamentRewards(int leagueIndex, int eventLevel)
    {
        return LiveEventsController.getTournamentRewards(leagueIndex, eventLevel);
    }
}
