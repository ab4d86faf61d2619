using System.Collections.Generic;
using System.Text;

/// <summary>
/// What an in-app purchase gave the player, sent with its analytics event: shop items by name and
/// currencies by id, each with its amount.
/// </summary>
public class IapRewards
{
    private Dictionary<string, int> shopItems = new Dictionary<string, int>();
    private Dictionary<string, int> currencies = new Dictionary<string, int>();

    public void AddShopItem(string name, int amount)
    {
        shopItems[name] = amount;
    }

    public void AddCurrency(string currencyId, int amount)
    {
        currencies[currencyId] = amount;
    }

    /// <summary>The rewards as the analytics record shows them, e.g. "{GemsS=1, HC=100}".</summary>
    public override string ToString()
    {
        StringBuilder text = new StringBuilder("{");
        foreach (KeyValuePair<string, int> entry in shopItems)
        {
            text.Append(text.Length > 1 ? ", " : string.Empty).Append(entry.Key).Append('=').Append(entry.Value);
        }
        foreach (KeyValuePair<string, int> entry in currencies)
        {
            text.Append(text.Length > 1 ? ", " : string.Empty).Append(entry.Key).Append('=').Append(entry.Value);
        }
        return text.Append('}').ToString();
    }
}
