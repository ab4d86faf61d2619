/*
 * Serializable per-level entries: a crystal and coin price, and a build duration given as an
 * amount of time units.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class BuildingPriceConfig
{
    public int Level;
    public int CrystalAmount;
    public int CoinAmount;
}

[Serializable]
public class BuildingTimeConfig
{
    public int Level;
    public int TimeUnitsAmount;
    public TimeUnit TimeUnit;
}
