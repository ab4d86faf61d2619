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

    public float getCooldown(PlayerSkillsData skillsData)
    {
        throw new NotImplementedException("combat: an item's cooldown comes with its own issue");
    }

    public int getMaxInstanceCount()
    {
        throw new NotImplementedException("combat: how many of an item may stand at once comes with its own issue");
    }
}
