/*
 * A serializable store of the player's trophies: five lists hold tiered groups and six fields hold
 * single trophies. TrophiesDictionary sends each list through addAll and each single trophy
 * through add to build a map keyed by trophy id.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The player's trophies, by what they are earned for. Lists hold the tiers (or variants) of one
/// kind of trophy.
/// </summary>
[Serializable]
public class TrophiesCollection
{
    public List<Trophy> KillEnemiesTrophies = new List<Trophy>();
    public List<Trophy> KillBossesTrophies = new List<Trophy>();
    public List<Trophy> KillConcreteBossesTrophies = new List<Trophy>();
    public List<Trophy> KillEliteEnemiesOnChapters12AndUpTrophies = new List<Trophy>();
    public List<Trophy> BeFirstInHordeTrophies = new List<Trophy>();

    public Trophy KillBossWithoutShooting;
    public Trophy PlayEvent;
    public Trophy FinishEventFlawless;
    public Trophy FinishEveryLiveEvent;
    public Trophy ClaimCrystals;
    public Trophy ExchangeGemsForCoins;

    /// <summary>Every trophy of the collection by its id.</summary>
    public Dictionary<string, Trophy> TrophiesDictionary
    {
        get
        {
            // The map is built anew on every read, so changing it leaves the fields as they are,
            // but the Trophy objects in it are the same ones the fields hold.
            Dictionary<string, Trophy> trophies = new Dictionary<string, Trophy>();
            // Order decides duplicate ids: a later add overwrites an earlier entry, so a single
            // trophy beats a list trophy with the same id.
            addAll(trophies, KillEnemiesTrophies);
            addAll(trophies, KillBossesTrophies);
            addAll(trophies, KillConcreteBossesTrophies);
            addAll(trophies, KillEliteEnemiesOnChapters12AndUpTrophies);
            addAll(trophies, BeFirstInHordeTrophies);
            add(trophies, KillBossWithoutShooting);
            add(trophies, PlayEvent);
            add(trophies, FinishEventFlawless);
            add(trophies, FinishEveryLiveEvent);
            add(trophies, ClaimCrystals);
            add(trophies, ExchangeGemsForCoins);
            return trophies;
        }
    }

    private static void addAll(Dictionary<string, Trophy> trophies, List<Trophy> list)
    {
        if (list == null)
        {
            return;
        }
        foreach (Trophy trophy in list)
        {
            add(trophies, trophy);
        }
    }

    private static void add(Dictionary<string, Trophy> trophies, Trophy trophy)
    {
        // Null trophies and those with no id are left out; the indexer, unlike Add, does not throw
        // on a repeated id.
        if (trophy != null && !string.IsNullOrEmpty(trophy.Id))
        {
            trophies[trophy.Id] = trophy;
        }
    }
}
