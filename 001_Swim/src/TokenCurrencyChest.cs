using System;
using UnityEngine;

/// <summary>A chest given as a reward; its asset's name is the chest's id. Opening it grants what it holds.</summary>
public class TokenCurrencyChest : ScriptableObject
{
    /// <summary>The cards of one rarity that the chest holds, each given to a skill of that rarity.</summary>
    [Serializable]
    public class RewardScaling
    {
        public PriceListIds Rarity;
        public int TotalTokenAmount;
    }

    public string ChestName;
    public Sprite ChestIcon;
    public RewardScaling[] RewardsScalling;
    public int CoinsAmount;
    public int GemsAmount;
    // What the chest costs in coins.
    public int CoinsCost;
    // Opened without showing the chest itself (a daily reward gives its cards straight away).
    public bool isNotShowingChest;
}
