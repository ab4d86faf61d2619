using System;

/// <summary>
/// One row of a leaderboard as the server answers it. Position is zero-based; Score is in
/// hundredths of a second for timed boards, or a plain score when isNotTime is set.
/// </summary>
[Serializable]
public class PlayerRecord
{
    public uint AccountId;
    public string Name;
    public int Position;
    public int Score;
    public bool IsPlayer;
    public bool isNotTime;
}
