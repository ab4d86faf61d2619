/*
 * Serializable data for one purchasable offer: its store product suffix, display name, discount,
 * 3D prefab, achievement id and granted items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ShopOffer
{
    [HideInInspector]
    public string TransactionIdSuffix;
    public suffix ProductSuffix;
    public string Name;
    [HideInInspector]
    public int DiscountPercentage;
    public string Rendered3DPrefabName;
    public string AchievementOfferId;
    public List<ShopItem> ShopItems = new List<ShopItem>();
}
