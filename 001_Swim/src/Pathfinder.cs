using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Finds walkable paths across the level for AI players.</summary>
public class Pathfinder : MonoBehaviour
{
    private static Pathfinder instance;
    public static Pathfinder Instance { get { return instance; } }

    void Awake()
    {
        instance = this;
    }

    public List<Vector3> findPath(Vector3 from, Vector3 to, int maxIterations)
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }

    public void drawPath(List<Vector3> path)
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }
}
