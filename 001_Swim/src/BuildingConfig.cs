/*
 * Serializable configuration for one building type, covering enable flag, text, instance limits,
 * prefabs, slot and resource types, and per-level tables for player level requirements, prices,
 * build times, grinding, crafting and storage. Each table appears twice: as an editable List and
 * as an array of the same element type marked HideInInspector, so the arrays never show in the
 * Unity Inspector.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public struct BuildingConfig
{
	public bool Enabled;
	public string Name;
	public string Description;

	[Tooltip("If this is Enabled, Building's Disable state disables the abilities given by the building")]
	public bool DisabilityAffectsIngameParameters;
	/// <summary>
	/// Several per-level lists below state in their tooltips that their element count must equal
	/// this value; for example, a MaximumBuildLevel of 3 calls for three BuildLevels entries.
	/// </summary>
	public int MaximumBuildLevel;

	[Tooltip("<=0 means no restriction, 1 means only one per base, or >=2 means X per base")]
	public int MaximumNumberOfInstances; // 0 or negative is infinite
	public int DamageFrequencyForProbability;

	/// <summary>
	/// Prefab variants are stored as string paths, while the destroyed prefab is held as a direct
	/// GameObject reference.
	/// </summary>
	public string[] BuildingPrefabsPaths;
	public GameObject BuildingDestroyedPrefab;

	public Material BuildingInProgressMaterial;

	public BaseSlotType SlotType;
	public BaseBuildingType Type;

	/// <summary>
	/// Uses BuildingResourceType, where RESOURCE_NONE is zero, so an unset field means no grind
	/// resource.
	/// </summary>
	public BuildingResourceType GrindType;

	[Tooltip("Player minimum level for building at each level. Number of Elements must meet MaximumBuildLevel")]
	public List<BuildingLevelConfig> BuildLevels;
	[HideInInspector]
	public BuildingLevelConfig[] BuildLevelsAsArray;

	[Tooltip("Number of Elements must meet MaximumBuildLevel")]
	public List<BuildingPriceConfig> BuildPrices;
	[HideInInspector]
	public BuildingPriceConfig[] BuildPricesAsArray;

	[Tooltip("Set to 1 hour if not defined at all")]
	public List<BuildingTimeConfig> BuildTimes;
	[HideInInspector]
	public BuildingTimeConfig[] BuildTimesAsArray;

	[Tooltip("Number of Elements must meet MaximumBuildLevel")]
	public List<BuildingGrindConfig> GrindLevels;
	[HideInInspector]
	public BuildingGrindConfig[] GrindLevelsAsArray;

	[Tooltip("Number of Elements must meet MaximumBuildLevel")]
	public List<BuildingCraftConfig> CraftLevels;
	[HideInInspector]
	public BuildingCraftConfig[] CraftLevelsAsArray;

	[Tooltip("Number of Elements must meet MaximumBuildLevel")]
	public List<BuildingStorageConfig> StorageLevels;
	[HideInInspector]
	public BuildingStorageConfig[] StorageLevelsAsArray;
}
