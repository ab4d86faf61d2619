using System;

/// <summary>
/// What a tournament gives the players placed up to lastPosition (the upper bound of its
/// position range).
/// </summary>
[Serializable]
public class TournamentReward
{
    public int lastPosition;
    public CustomReward reward;
    public int rankPoints;
}
