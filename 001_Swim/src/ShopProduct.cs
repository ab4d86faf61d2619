using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A store product's data, kept as Config/ShopProducts/&lt;suffix&gt;: its price in dollars and the
/// items it grants when bought on its own. An offer's product grants nothing of its own: the
/// offer's popup grants the offer's items.
/// </summary>
public class ShopProduct : ScriptableObject
{
    public float DollarPrice;
    public List<ShopItem> Items = new List<ShopItem>();
}
