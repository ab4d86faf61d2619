using System;
using System.Collections.Generic;

/// <summary>
/// Gives each planet number its name: a first and a last part, seeded by the planet number so a
/// planet keeps its name.
/// </summary>
[Serializable]
public class RandomNameGenerator
{
    public List<string> FirstParts = new List<string>();
    public List<string> LastParts = new List<string>();

    public string GetRandomName(int planetNumber)
    {
        UnityEngine.Random.InitState(planetNumber);
        string first = FirstParts[UnityEngine.Random.Range(0, FirstParts.Count)];
        return first + LastParts[UnityEngine.Random.Range(0, LastParts.Count)];
    }
}
