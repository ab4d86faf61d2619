using System;

/// <summary>Makes the boss fights of the generated missions past the authored ones.</summary>
[Serializable]
public class BossFightsGenerator
{
    public BossFightConfig GenerateRandomBossFight(int planetNumber)
    {
        throw new NotImplementedException("galaxy: comes with its own issue");
    }
}
