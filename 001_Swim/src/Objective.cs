using System;

/// <summary>One objective of a mission: its handler and whether the mission needs it.</summary>
[Serializable]
public class Objective
{
    public IObjectiveHandler Handler;
    public bool IsOptional;
}
