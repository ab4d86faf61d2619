/*
 * Base ScriptableObject for live-event levels. It holds the map size and pieces, the boss prefab
 * and config paths, item placements, spawn positions, a level seed, a decoration fill fraction and
 * the boss's base health.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "LiveEventLevel", menuName = "Config/LiveEventLevelConfig")]
public class LiveEventLevelConfig : ScriptableObject
{
    [Header("Map Configuration")]
    public PlanetIds planetTypeId;
    public Vector2 mapSize;
    public List<CustomLevelPiece> levelPieces;

    [Header("Boss Configuration")]
    public string bossPrefabPath;
    public string bossConfigPath;

    [Header("Items Configuration")]
    public List<LevelItem> items;

    [Header("Spawns Configuration")]
    public List<Vector2> spawnPositions;

    public int levelSeed = 1;
    public float decoPercentage = 0.5f; //porcentaje de llenado de objetos decorativos normales
    public float bossBaseHealth = 1000f;

    /// <summary>
    /// Starts levelPieces and items as empty lists; the horde config's constructor also replaces
    /// levelPieces with a new list.
    /// </summary>
    public LiveEventLevelConfig ()
    {
        levelPieces = new List<CustomLevelPiece>();
        items = new List<LevelItem>();
    }
    
    [System.Serializable]
    public class LevelItem
    {
        public string prefabPath;
        public Vector2 position;
    }
}
