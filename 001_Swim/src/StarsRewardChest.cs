using System;

/// <summary>A chest of the campaign's star rewards.</summary>
[Serializable]
public class StarsRewardChest
{
}
