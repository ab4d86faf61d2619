/// <summary>
/// Tells apart the kinds of reward: coins, gems, a chest or rank points.
/// </summary>
public enum RewardType
{
    REWARD_COINS,
    REWARD_GEMS,
    REWARD_CHEST,
    REWARD_RANKPOINTS
}
