using System;
using UnityEngine;

/// <summary>One objective of a mission: its handler and whether the mission needs it.</summary>
[Serializable]
public class Objective
{
    public IObjectiveHandler Handler;
    public bool IsOptional;
    /// <summary>The objective's prefab, which the level places at Position; its copy is the handler.</summary>
    public GameObject Prefab;
    public Vector3 Position;
}
