using System;
using System.Collections.Generic;

/// <summary>
/// Makes the boss fights of the generated missions past the authored ones: one of BossFights,
/// seeded by the planet number so a mission always has the same boss.
/// </summary>
[Serializable]
public class BossFightsGenerator
{
    public List<BossFightConfig> BossFights = new List<BossFightConfig>();

    public BossFightConfig GenerateRandomBossFight(int planetNumber)
    {
        UnityEngine.Random.InitState(planetNumber);
        return BossFights[UnityEngine.Random.Range(0, BossFights.Count)];
    }
}
