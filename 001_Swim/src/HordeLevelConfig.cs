/*
 * Serializable horde-mode level data that extends the live-event level config with spawner
 * positions and capsule prefabs, turret positions, an ordered list of waves, and two tile prefab
 * names. The nested classes describe each spawner, each wave with its elites and reward, and the
 * per-wave enemy stat multipliers.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "HordeLevel", menuName = "Config/HordeLevelConfig")]
public class HordeLevelConfig : LiveEventLevelConfig
{
    public List<HordeSpawnerConfig> spawners;
    public List<Vector2> turretsPosition;
    public List<HordeWaveConfig> waves;
    public string hordeTileEnviroPrefab;
    public string hordeTileEnemiesPrefab;

    /// <summary>
    /// Starts every list here empty and both prefab names as empty strings, including the inherited
    /// levelPieces list, so these fields are not null on a newly created asset.
    /// </summary>
    public HordeLevelConfig()
    {
        spawners = new List<HordeSpawnerConfig>();
        turretsPosition = new List<Vector2>();
        waves = new List<HordeWaveConfig>();
        levelPieces = new List<CustomLevelPiece>();
        hordeTileEnviroPrefab = string.Empty;
        hordeTileEnemiesPrefab = string.Empty;
    }
        
    [System.Serializable]
    public class HordeSpawnerConfig
    {
        public Vector2 spawnerPosition;
        public GameObject capsulePrefab;
    }

    [System.Serializable]
    public class HordeReward
    {
        public RewardType rewardType;
        public TokenCurrencyChest chest;
        public int amount;
    }
    
    [System.Serializable]
    public class HordeElite
    {
        public EnemyIds eliteEnemyId;
        public List<BossActionContainer> eliteActions;
    }

    [System.Serializable]
    public class HordeWaveConfig
    {
        public float waveBreakTime;
        public int numberOfSubwaves;
        public int numberOfEnemiesPerSubwave;
        public int enemiesLimitPerSpawner;
        public float subwaveInterval;
        public List<EnemySpawnConfig> enemySpawnConfig;
        public List<HordeElite> elites;
        public HordeReward reward;
        /// <summary>
        /// Both multipliers default to 1, which is the value a wave keeps when its asset does not
        /// set them.
        /// </summary>
        public float healthMultiplier = 1;
        public float damageMultiplier = 1;
        public HordeWaveConfig ()
        {
            enemySpawnConfig = new List<EnemySpawnConfig>();
        }
    }
}
