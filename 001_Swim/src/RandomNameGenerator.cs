using System;

/// <summary>Gives each planet number its name.</summary>
[Serializable]
public class RandomNameGenerator
{
    public string GetRandomName(int planetNumber)
    {
        throw new NotImplementedException("galaxy: comes with its own issue");
    }
}
