/*
 * Defines a coop live-event level asset, created from the Config/Multi menu, that holds the whole
 * wave setup. It stores the preparation time, the number of active spawners and an ordered list of
 * waves. Each wave sets its subwave count and timing, separate health and damage multipliers for
 * enemies and turrets, a weighted enemy list and elite entries. Separate last-wave modifiers,
 * spawner and turret placements, and player spawn points complete the layout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
[CreateAssetMenu(menuName = "Config/Multi/CoopEventLevelConfig", fileName = "CoopEventLevelConfig")]
public class CoopEventLevelConfig : LiveEventLevelConfig
{
    [HeaderAttribute("Waves Configuration")]
    public float preparationTime = 90;
    public int activeSpawners = 3;
    [System.Serializable]
    public class CoopEnemyConfig
    {
        public EnemyIds enemyId;
        public float weight = 0;
        public float healthMultiplier = 1;
        public float damageMultiplier = 1;
        /// <summary>
        /// Copies all four fields, so an elite can be built from an existing enemy entry with the
        /// same id, weight and multipliers.
        /// </summary>
        public CoopEnemyConfig(CoopEnemyConfig copyFrom)
        {
            enemyId = copyFrom.enemyId;
            weight = copyFrom.weight;
            healthMultiplier = copyFrom.healthMultiplier;
            damageMultiplier = copyFrom.damageMultiplier;
        }
    }

    [System.Serializable]
    public class CoopElite : CoopEnemyConfig
    {
        public List<BossActionContainer> eliteActions;
        /// <summary>
        /// Only the base fields are copied, so eliteActions stays null until it is assigned.
        /// </summary>
        public CoopElite(CoopEnemyConfig copyFrom) : base(copyFrom) { }
    }

    [System.Serializable]
    public class CoopWaveConfig
    {
        public float time = 60f;
        public int numberOfSubwaves;
        public int numberOfEnemiesPerSubwave;
        public int enemiesLimitPerSpawner;
        public float subwaveInterval;
        public float healthMultiplierTurret = 1f;
        public float damageMultiplierTurret = 1f;
        public float healthMultiplier = 1;
        public float damageMultiplier = 1;
        /// <summary>
        /// Each entry carries its own weight and multipliers next to the wave-wide multipliers
        /// above.
        /// </summary>
        public List<CoopEnemyConfig> enemySpawnConfig;
        public List<CoopElite> elites;
    }

    public List<CoopWaveConfig> waves;

    public float lastWaveModifierDamage = 1;
    public float lastWaveModifierHealth = 1;
    public float lastWaveHealthMultiplierTurret = 1;
    public float lastWaveDamageMultiplierTurret = 1;

    [System.Serializable]
    public class CoopSpawnerConfig
    {
        /// <summary>
        /// Positions are two-dimensional Vector2 values, unlike the Vector3 used by the objective
        /// handler.
        /// </summary>
        public Vector2 spawnerPosition;
        public GameObject capsulePrefab;
        public int waveBlocked;
    }

    public List<CoopSpawnerConfig> spawners;

    [System.Serializable]
    public class CoopTurretsConfig
    {
        public Vector2 spawnerPosition;
        public GameObject turretPrefab;
    }
    [HeaderAttribute("Turrets")]
    public CoopTurretsConfig[] turrets;

    [HeaderAttribute("Player Spawn")]
    public PlayerSpawnPoint[] spawnersPositions;

    public CoopEventLevelConfig()
    {
        // Gives the inherited levelPieces list a value at construction, so it is an empty list
        // rather than null before any data is loaded.
        levelPieces = new List<CustomLevelPiece>();
    }
}
