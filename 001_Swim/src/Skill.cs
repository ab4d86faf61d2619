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
    public EPlayerClassType LimitedToClass = EPlayerClassType.PLAYER_CLASS_UNASSIGNED;
    public PriceListIds UpgradePrices;
    public List<Upgrade> Upgrades = new List<Upgrade>();

    public string GetName()
    {
        return Localizer.text(NameStringId);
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
        throw new NotImplementedException("shop: comes with its own issue");
    }

    public bool IsMaxLevel()
    {
        throw new NotImplementedException("shop: comes with its own issue");
    }

    public bool AreAllTokensFound()
    {
        throw new NotImplementedException("shop: comes with its own issue");
    }

    public int GetAmountOfMissingTokens()
    {
        throw new NotImplementedException("shop: comes with its own issue");
    }
}
