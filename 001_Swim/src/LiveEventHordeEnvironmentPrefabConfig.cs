/*
 * Serializable pairing of a planet id with an environment prefab path.
 */
using System;
using UnityEngine;

[System.Serializable]
public class LiveEventHordeEnvironmentPrefabConfig
{
    public PlanetIds PlanetId; 
    public string EnvironmentPrefabPath; 
}
