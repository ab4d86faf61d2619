using System;
using System.Collections.Generic;

/// <summary>
/// The upgrade price list of one card rarity: the tokens (cards) each level's upgrade takes.
/// </summary>
[Serializable]
public class PriceListSpecs
{
    // Index = the skill's zero-based level; levels past the list take its last entry.
    public List<int> requiredTokens = new List<int>();

    // The rarity's name (its card particles are "CardOpeningParticles_<name>") and the sounds a
    // card of it plays when shown: one at once, one more, and one after DelayOfTheSound seconds.
    public string name;
    public SoundIds ShowSoundId;
    public SoundIds AdditionalSoundId;
    public SoundIds AdditionalDelayedSoundId;
    public float DelayOfTheSound;

    /// <summary>The tokens the upgrade from skillLevel to the next level takes.</summary>
    public int getRequiredTokensAtLevel(int skillLevel)
    {
        return requiredTokens[Math.Min(skillLevel, requiredTokens.Count - 1)];
    }
}
