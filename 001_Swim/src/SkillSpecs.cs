using System;

/// <summary>
/// An item the player deploys from a skill slot; the pooled prefab is the deployed object.
/// </summary>
[Serializable]
public class SkillSpecs : PooledSpecs
{
    public SkillIds id;
    // The card skill whose upgrades tune the item.
    public Skill skill;
    // Seconds between the use and the item's arrival.
    public float activationTime;
    // Seconds the item stays; 0 or less for an item with no duration.
    public float duration;
    public SoundIds useSound;
    // Seconds before a use's charge is free again.
    public float cooldown;
    // Uses that may be out at once (charges).
    public int maxInstanceCount = 1;

    /// <summary>
    /// The item's cooldown, shortened by the owner's level of the item's skill when the skill has a
    /// DecreaseItemsCooldownUpgrade (a percentage: 25 turns 20 s into 15 s).
    /// </summary>
    public float getCooldown(PlayerSkillsData skillsData)
    {
        SkillUpgradeType cooldownUpgrade = GameData.Instance.getSkills().DecreaseItemsCooldownUpgrade;
        if (skill.HasUpgradeType(cooldownUpgrade))
        {
            return cooldown * (1f - skillsData.getSkillValue(skill.Id, 0, cooldownUpgrade) / 100f);
        }
        return cooldown;
    }

    public int getMaxInstanceCount()
    {
        return maxInstanceCount;
    }
}
