/*
 * Serializable reward entry holding a skill ID, a Skill reference, an amount and a trophy tier.
 */
using System;
using GlobalAction;

[Serializable]
public struct CollectionsReward
{
    public string skillID;
    public Skill skill;
    public int amount;
    public TrophyTier tier;
}
