/// <summary>
/// Coin source categories: mandatory objective, bonus objective and enemy, numbered from zero.
/// </summary>
public enum CoinsSources
{
	SOURCE_MANDATORY_OBJECTIVE = 0,
	SOURCE_BONUS_OBJECTIVE,
	SOURCE_ENEMY,
}
