using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One skill card (weapon, gear item or passive): its ids, looks, class limit and the value each
/// of its upgrades has at every level.
/// </summary>
public class Skill : ScriptableObject
{
    /// <summary>The values one kind of upgrade has at each level of the skill (index 0 = level 0).</summary>
    [Serializable]
    public class Upgrade
    {
        public SkillUpgradeType type;
        public List<float> valuesPerLevel = new List<float>();
    }

    public string Id;
    public string AssociatedSpecsId;
    public string NameStringId;
    public string Category;
    public Sprite Icon;
    public int LevelRequirement;
    // True when the player's level unlocks the skill; otherwise it is unlocked by being bought
    // (UnlockConditionStringId says how).
    public bool IsUnlockedByLevel = true;
    public string UnlockConditionStringId;
    // How many levels the skill has.
    public int Levels = 1;
    public EPlayerClassType LimitedToClass = EPlayerClassType.PLAYER_CLASS_UNASSIGNED;
    public PriceListIds UpgradePrices;
    public List<Upgrade> Upgrades = new List<Upgrade>();

    public string GetName()
    {
        return Localizer.text(NameStringId);
    }

    // The text key of what the skill does.
    public string DescriptionStringId;

    public string GetDescription()
    {
        return Localizer.text(DescriptionStringId);
    }

    /// <summary>True when the skill is for every class or for the given one.</summary>
    public bool IsClassEquipped(EPlayerClassType playerClass)
    {
        return LimitedToClass == EPlayerClassType.PLAYER_CLASS_UNASSIGNED || LimitedToClass == playerClass;
    }

    public bool IsUnlockedAndClassEquipped()
    {
        return !IsLocked() && IsClassEquipped((EPlayerClassType)GameData.Instance.GetPioneerClassEquipped());
    }

    public bool HasUpgradeType(SkillUpgradeType type)
    {
        return Upgrades.Exists(x => x.type == type);
    }

    /// <summary>The upgrade's value at the player's current level of this skill.</summary>
    public float GetSkillValue(SkillUpgradeType type)
    {
        Upgrade upgrade = Upgrades.Find(x => x.type == type);
        if (upgrade == null)
        {
            throw new ArgumentException("Skill " + Id + " has no upgrade of type " + (type ? type.name : "null"));
        }
        int level = Mathf.Min(GameData.Instance.getSkillLevel(Id), upgrade.valuesPerLevel.Count - 1);
        return upgrade.valuesPerLevel[level];
    }

    public bool IsLocked()
    {
        if (IsUnlockedByLevel)
        {
            return GameData.Instance.getPlayerLevel() < LevelRequirement;
        }
        return !GameData.Instance.isSkillBought(Id);
    }

    public bool IsMaxLevel()
    {
        return GameData.Instance.getSkillLevel(Id) >= Levels - 1;
    }

    /// <summary>True when the tokens held pay for every level the skill has left.</summary>
    public bool AreAllTokensFound()
    {
        return GetAmountOfMissingTokens() == 0;
    }

    /// <summary>
    /// The tokens still to be found to pay for every level left: each upgrade from the current
    /// level up costs its price list's tokens at that level, less the tokens held.
    /// </summary>
    public int GetAmountOfMissingTokens()
    {
        PriceListSpecs prices = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(UpgradePrices);
        int required = 0;
        for (int level = GameData.Instance.getSkillLevel(Id); level < Levels - 1; level++)
        {
            required += prices.getRequiredTokensAtLevel(level);
        }
        return Mathf.Max(0, required - GameData.Instance.getTokenCount(Id));
    }
}
