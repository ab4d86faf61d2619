/// <summary>
/// The currencies a reward, a pickup or a fee is paid in.
/// </summary>
public enum GameCurrency
{
    COINS,
    GEMS,
}
