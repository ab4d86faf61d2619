/// <summary>
/// The currency ids purchase analytics report rewards under: SC the soft currency (coins), HC the
/// hard currency (gems).
/// </summary>
public static class CurrenciesID
{
    public static string CURRENCY_ID_SC = "SC";
    public static string CURRENCY_ID_HC = "HC";
}
