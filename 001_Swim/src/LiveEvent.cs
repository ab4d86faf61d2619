/*
 * Serializable description of one live event: its timing window, entry rules, rewards and
 * difficulty multipliers. GameData.Instance.getLiveEventPlayedCount and Utils.getSystemTimestamp
 * feed the fee and timing helpers.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class LiveEvent
{
	public string resourceName;

	public string eventType;

	public int eventLevel;

	public long startTimestamp;

	public long endTimestamp;

	public int tournamentId;

	public int globalLeaderboardId;

	public int[] leagueIds;

	public int group;

	public long duration;

	public int requiredPlayerLevel;

	public List<LiveEventReward> rewards = new List<LiveEventReward>();

	public List<int> rankPointsRewards = new List<int>();

	public GameCurrency entranceFeeCurrency;

	public int entranceFeeCost;

	public bool firstEntryForFree;

	public string requiredWeaponName;

	public WeaponIds requiredWeaponId;

	public int requiredWeaponLevel;

	public string mapConfig;

	public LiveEventLevelConfig levelConfig;

	public string configSWRVE;

	public float difficultyDamageMultiplier = 1f;

	public float difficultyHealthMultiplier = 1f;

	public float xpMultiplierForEnemies = 1f;

	/// <summary>
	/// The cost is the integer before the first space, or 0 if parsing fails. It is forced to 0 for
	/// a free first entry when no live event has been played yet. The currency is GEMS if the
	/// string contains "gems" in any case, otherwise COINS.
	/// </summary>
	public void setEntranceFeeFromString(string entranceFeeString)
	{
		if (firstEntryForFree && GameData.Instance.getLiveEventPlayedCount() == 0)
		{
			entranceFeeCost = 0;
		}
		else
		{
			int.TryParse(entranceFeeString.Split(' ')[0], out entranceFeeCost);
		}
		entranceFeeCurrency = entranceFeeString.ToUpper().Contains("GEMS") ? GameCurrency.GEMS : GameCurrency.COINS;
	}

	/// <summary>
	/// Once the window has ended, it moves forward by whole durations, keeping its alignment to the
	/// old start: with start 100, duration 50 and now 230, (230-100)%50 is 30, so end becomes 250
	/// and start 200.
	/// </summary>
	public void RefreshDuration()
	{
		long systemTimestamp = Utils.getSystemTimestamp();
		if (endTimestamp <= systemTimestamp)
		{
			endTimestamp = systemTimestamp + (duration - (systemTimestamp - startTimestamp) % duration);
			startTimestamp = endTimestamp - duration;
		}
	}
}
