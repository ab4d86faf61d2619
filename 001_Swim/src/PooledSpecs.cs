using System;
using UnityEngine;

/// <summary>
/// The part of a spec that ListConfig pools: copies of the prefab are made ahead of use and handed
/// out by ListConfig.getFromPool.
/// </summary>
[Serializable]
public class PooledSpecs
{
    public GameObject prefab;
    // Copies made when the level creates its pools.
    public int initialPoolSize;
    // Copies the next AddNewElementsToPool makes.
    public int poolSize;
}
