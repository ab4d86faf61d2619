/*
 * Loads chest configs by name through one lazily created shared instance that keeps no state. Each
 * GetChest asks Resources, which gives null when no asset has that path.
 */
using UnityEngine;

/// <summary>
/// The chests, each an asset at Resources "Config/TokenCurrencyChests/&lt;chest name&gt;".
/// </summary>
public class ChestsConfig
{
    private const string ChestsPath = "Config/TokenCurrencyChests/";

    private static ChestsConfig instance;

    public static ChestsConfig Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ChestsConfig();
            }
            return instance;
        }
    }

    public TokenCurrencyChest GetChest(string chestName)
    {
        // ChestsPath ends in a slash, so the name "X" loads "Config/TokenCurrencyChests/X".
        return Resources.Load<TokenCurrencyChest>(ChestsPath + chestName);
    }
}
