using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bullet looks, one per planet.
/// </summary>
public class BulletLookConfig : ScriptableObject
{
    public List<LookConfig> lookConfigs = new List<LookConfig>();
}
