/*
 * Holds the base-building configuration as a singleton that survives scene loads. On the first
 * Awake it patches its inspector values with remote attributes read through SWRVE, and then
 * indexes them. ReadSwrveConfiguration first raises each building's maximum build level. It then
 * overwrites per-level prices and build times, and then the per-level ingame bonus lists and the
 * storage, grind and craft tables, growing each list when the remote data has more levels.
 * CacheBuildingConfigs then turns each enabled building's level lists into arrays indexed by level
 * minus one and fills BuildingsConfigurationDictionary by type. Every reader reaches the data
 * through Instance, so Instance must be set before any of them runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
 
public class BaseBuildingConfig : MonoBehaviour
{
    /// <summary>
    /// ReadSwrveConfiguration replaces this default with the remote value, falling back to 7. The
    /// level listener added in Awake compares the player's level with it.
    /// </summary>
    [HideInInspector]
    public int BaseBuildingUnlockLevel = 7;

    public Vector3 BaseCenter = new Vector3(50.0f, 0.0f, 75.0f);
    public Vector3 BasePlayerSpawnPoint = new Vector3(40.0f, 0.0f, 40.0f);
    public string StandardSlotPrefabPath;
    public Material BaseInMenuOverrideMaterial;
    public Vector3 BaseInMenuSlotsPositionOffset;

    public ResourceAmountConfig[] MaximumResourceCapacity;

	[Header("Slots")]
	public SlotConfig[] SlotsConfiguration;

	[Header("Buildings")]
	public BuildingConfig[] BuildingsConfiguration;

	/// <summary>
	/// Filled only by CacheBuildingConfigs and only with enabled buildings, so a lookup for a
	/// disabled type finds no entry.
	/// </summary>
	[HideInInspector]
	public Dictionary<BaseBuildingType, BuildingConfig> BuildingsConfigurationDictionary = new Dictionary<BaseBuildingType, BuildingConfig>();

	/// <summary>
	/// The Swrve readers overwrite these per-level lists by list position, so entry i is treated as
	/// level i + 1.
	/// </summary>
	[Header("Building To Ingame Params")]
	public List<BaseBuildingConfigArmoryBuildingParams> ArmoryIngameParams;
    public List<BaseBuildingConfigRobotWorkshopParams> RobotWorkshopIngameParams;
    public List <BaseBuildingConfigCoinDropBonusParams> CoinDropBonusIngameParams;

	public int TutorialStandardSlotId = -1;
	public int TutorialSecondStandardSlotId = -1;
	public AnimationCurve DefenceXpRewardCurve;

	/// <summary>
	/// Set by the first Awake and null until then.
	/// </summary>
	private static BaseBuildingConfig instance = null;
	public static BaseBuildingConfig Instance
	{
		get { return instance; }
	}

	void Awake()
	{
		// Any later instance destroys its own GameObject, so only the first instance's inspector
		// data is used, and the remote patching and the level listener run once.
		if( instance != null && instance != this )
		{ 
			Destroy( gameObject );
		}
		else
		{
			// This assignment must come before ReadSwrveConfiguration and CacheBuildingConfigs,
			// because both reach the data through Instance.
			instance = this;
			DontDestroyOnLoad( gameObject );

            // Remote patching must run before caching, because the cached arrays are sized from
            // the lists that the readers grow.
            ReadSwrveConfiguration();
            CacheBuildingConfigs();

            // The check is for equality, so the notification is scheduled one day ahead only when
            // a level change lands exactly on the unlock level. A change that lands on any other
            // level schedules nothing.
            GameData.Instance.PlayerLevelChanged += () =>
            {
                if (GameData.Instance.getPlayerLevel() == BaseBuildingUnlockLevel)
                {
                    PushNotificationsManager.Instance.ScheduleLocalNotification(LocalPushNotificationIds.NOTIFY_BASE_UNLOCKED,
                        TimeSpan.FromDays(1.0),
                        "Space Pioneer",
                        Localizer.text("MESSAGE_27"));
                }
            };
		}
    }

    /// <summary>
    /// Maps a remote attribute name to a building type by substring, checked in the order below, so
    /// the first match wins. For example "BuildCost_CoinsMint" contains "CoinsMint" and maps to
    /// BUILDING_STANDARD_C. A name that matches none gives BUILDING_NONE, which each reader treats
    /// as a reason to skip.
    /// </summary>
    private BaseBuildingType GetSwrveToBuildType(string SwrveBuildingName)
    {
        if (SwrveBuildingName.Contains("ArmorWorkshop"))
        {
            return BaseBuildingType.BUILDING_STANDARD_A;
        }
        else if (SwrveBuildingName.Contains("CrystalsGenerator"))
        {
            return BaseBuildingType.BUILDING_STANDARD_B;
        }
        else if (SwrveBuildingName.Contains("CoinsMint"))
        {
            return BaseBuildingType.BUILDING_STANDARD_C;
        }
        else if (SwrveBuildingName.Contains("ResearchLab"))
        {
            return BaseBuildingType.BUILDING_STANDARD_D;
        }
        else if (SwrveBuildingName.Contains("RobotWorkshop"))
        {
            return BaseBuildingType.BUILDING_STANDARD_E;
        }
        else if (SwrveBuildingName.Contains("CrystalsStorage"))
        {
            return BaseBuildingType.BUILDING_STANDARD_F;
        }
        else if (SwrveBuildingName.Contains("CrateBuilder"))
        {
            return BaseBuildingType.BUILDING_STANDARD_G;
        }

        return BaseBuildingType.BUILDING_NONE;
    }

    /// <summary>
    /// Replaces MaximumBuildLevel of the mapped building with the remote value, but only when that
    /// value is positive; the -1 default, zero and negatives leave it alone. When the new maximum
    /// exceeds the old one, BuildLevels gains one entry per extra level, numbered on from the last
    /// entry's Level, with MinimumPlayerLevel 1 and other fields at their defaults. For example an
    /// old maximum of 5, a remote value of 7 and a last entry at level 5 add levels 6 and 7. A
    /// lower value shrinks only MaximumBuildLevel, not the list.
    /// </summary>
    private void ReadBuildLevelForSwrveBuildingAttribute(string AttributeName)
    {
        BaseBuildingType BuildType = GetSwrveToBuildType(AttributeName);
        if (BuildType != BaseBuildingType.BUILDING_NONE)
        {
            int SwrveBuildLevel = SWRVE.GetResourceAttribute<int>("BaseBuilding", AttributeName, -1);
            if (SwrveBuildLevel > 0)
            {
                for (int i = 0; i < BaseBuildingConfig.Instance.BuildingsConfiguration.Length; ++i)
                {
                    if (BaseBuildingConfig.Instance.BuildingsConfiguration[i].Type == BuildType)
                    {
                        int MaxBuildLevels = BaseBuildingConfig.Instance.BuildingsConfiguration[i].MaximumBuildLevel;
                        BaseBuildingConfig.Instance.BuildingsConfiguration[i].MaximumBuildLevel = SwrveBuildLevel;
                        // Diff compares against the old MaximumBuildLevel rather than
                        // BuildLevels.Count, so list length and maximum stay equal only if they
                        // were equal beforehand.
                        int Diff = SwrveBuildLevel - MaxBuildLevels;
                        //in case if we want to change the build level we want to increase the number of build levels
                        if (Diff > 0)
                        {
                            // This reads the last list entry, so BuildLevels must be non-empty
                            // whenever the maximum grows.
                            BuildingLevelConfig CurrentHighestLevelConfig = BaseBuildingConfig.Instance.BuildingsConfiguration[i].BuildLevels[BaseBuildingConfig.Instance.BuildingsConfiguration[i].BuildLevels.Count - 1];
                            for (int LevelIndex = 0; LevelIndex < Diff; LevelIndex++)
                            {
                                BuildingLevelConfig NewLevelConfig = new BuildingLevelConfig();

                                NewLevelConfig.Level = CurrentHighestLevelConfig.Level + LevelIndex + 1;
                                NewLevelConfig.MinimumPlayerLevel = 1;

                                BaseBuildingConfig.Instance.BuildingsConfiguration[i].BuildLevels.Add(NewLevelConfig);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Overwrites each level's crystal price from a remote int array, scaled by Multiplier and
    /// rounded. The new int[1] default turns an absent attribute into a one-element array, which
    /// the Length &gt; 1 test rejects, so at least two values are needed. Missing price entries are
    /// appended first. If the remote array still differs in length from BuildPrices after that,
    /// because it has fewer entries, no price changes.
    /// </summary>
    private void ReadBuildCostForSwrveBuildingAttribute(string AttributeName, float Multiplier)
    {
        BaseBuildingType BuildType = GetSwrveToBuildType(AttributeName);
        if (BuildType != BaseBuildingType.BUILDING_NONE)
        {
            int[] SwrveBuildCost = SWRVE.GetResourceAttributeArray<int>("BaseBuilding", AttributeName, new int[1]);
            if (SwrveBuildCost.Length > 1)
            {
                for (int i = 0; i < BaseBuildingConfig.Instance.BuildingsConfiguration.Length; ++i)
                {
                    BuildingConfig BuildingCfg = BaseBuildingConfig.Instance.BuildingsConfiguration[i];
                    if (BuildingCfg.Type == BuildType)
                    {
                        int Diff = SwrveBuildCost.Length - BuildingCfg.BuildPrices.Count;
                        //in case if we want to change the build level we want to increase the number of build levels
                        if (Diff > 0)
                        {                            
                            // New entries carry only a Level, numbered on from the last entry. The
                            // loop below sets their price when that Level lies in 1 to the array
                            // length.
                            BuildingPriceConfig CurrentHighestLevelConfig = BuildingCfg.BuildPrices[BuildingCfg.BuildPrices.Count - 1];
                            for (int LevelIndex = 0; LevelIndex < Diff; LevelIndex++)
                            {
                                BuildingPriceConfig NewLevelConfig = new BuildingPriceConfig();

                                NewLevelConfig.Level = CurrentHighestLevelConfig.Level + LevelIndex + 1;

                                BuildingCfg.BuildPrices.Add(NewLevelConfig);
                            }
                        }
                        //use the number of provivded values to apply build cost to Building Level Index
                        //thus providing a way to apply actual price configuration from swrve, which has bigger or less number of levels that provided in code
                        if (BuildingCfg.BuildPrices.Count == SwrveBuildCost.Length)
                        {
                            // The remote value at index k goes to every price entry whose Level is
                            // k + 1, so list order does not matter. For example a value of 150
                            // with Multiplier 1.5 gives CrystalAmount 225. Mathf.RoundToInt rounds
                            // halves to the even integer.
                            for (int LevelIndex = 0; LevelIndex < SwrveBuildCost.Length; LevelIndex++)
                            {
                                for (int BuildingPriceConfigIndex = 0; BuildingPriceConfigIndex < BuildingCfg.BuildPrices.Count; BuildingPriceConfigIndex++)
                                {
                                    if (BuildingCfg.BuildPrices[BuildingPriceConfigIndex].Level == LevelIndex + 1)
                                    {
                                        BuildingCfg.BuildPrices[BuildingPriceConfigIndex].CrystalAmount = Mathf.RoundToInt(SwrveBuildCost[LevelIndex] * Multiplier);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Follows the same pattern as the price reader, for build times given as strings of the form
    /// value_unit. BaseController.StringAbrevToTimeUnit converts the unit text. An entry that does
    /// not split into exactly two parts, or whose value is not a positive integer, leaves that
    /// level's time as it was.
    /// </summary>
    private void ReadBuildTimeForSwrveBuildingAttribute(string AttributeName, float Multiplier)
    {
        BaseBuildingType BuildType = GetSwrveToBuildType(AttributeName);
        if (BuildType != BaseBuildingType.BUILDING_NONE)
        {
            string[] SwrveBuildTime = SWRVE.GetResourceAttributeArray<string>("BaseBuilding", AttributeName, new string[] { string.Empty });
            if (SwrveBuildTime.Length > 1)
            {
                int i = 0;
                for (; i < BaseBuildingConfig.Instance.BuildingsConfiguration.Length; ++i)
                {
                    BuildingConfig BuildingCfg = BaseBuildingConfig.Instance.BuildingsConfiguration[i];
                    if (BuildingCfg.Type == BuildType)
                    {
                        int Diff = SwrveBuildTime.Length - BuildingCfg.BuildTimes.Count;
                        //in case if we want to change the build level we want to increase the number of build levels
                        if (Diff > 0)
                        {
                            BuildingTimeConfig CurrentHighestLevelConfig = BuildingCfg.BuildTimes[BuildingCfg.BuildTimes.Count - 1];
                            for (int LevelIndex = 0; LevelIndex < Diff; LevelIndex++)
                            {
                                BuildingTimeConfig NewLevelConfig = new BuildingTimeConfig();

                                NewLevelConfig.Level = CurrentHighestLevelConfig.Level + LevelIndex + 1;

                                BuildingCfg.BuildTimes.Add(NewLevelConfig);
                            }
                        }
                        //use the number of provivded values to apply build cost to Building Level Index
                        //thus providing a way to apply actual price configuration from swrve, which has bigger or less number of levels that provided in code
                        if (BuildingCfg.BuildTimes.Count == SwrveBuildTime.Length)
                        {
                            for (int LevelIndex = 0; LevelIndex < SwrveBuildTime.Length; LevelIndex++)
                            {
                                TimeUnit SwrveTimeUnits = TimeUnit.TIMEUNIT_MINUTE;
                                // Example: a value part of 30 with Multiplier 0.5 stores
                                // TimeUnitsAmount 15 in the parsed unit.
                                string[] BuildTimeWithUnits = SwrveBuildTime[LevelIndex].Split('_');
                                if (BuildTimeWithUnits.Length == 2)
                                {
                                    SwrveTimeUnits = BaseController.StringAbrevToTimeUnit(BuildTimeWithUnits[1]);
                                    int SwrveTimeUnitValue = 1;
                                    if (int.TryParse(BuildTimeWithUnits[0], out SwrveTimeUnitValue) && SwrveTimeUnitValue > 0)
                                    {
                                        for (int BuildingTimeConfigIndex = 0; BuildingTimeConfigIndex < BuildingCfg.BuildTimes.Count; BuildingTimeConfigIndex++)
                                        {
                                            if (BuildingCfg.BuildTimes[BuildingTimeConfigIndex].Level == LevelIndex + 1)
                                            {
                                                BuildingCfg.BuildTimes[BuildingTimeConfigIndex].TimeUnit = SwrveTimeUnits;
                                                BuildingCfg.BuildTimes[BuildingTimeConfigIndex].TimeUnitsAmount = Mathf.RoundToInt(SwrveTimeUnitValue * Multiplier);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }                    
                }
            }
        }
    }

    /// <summary>
    /// Build levels are read first because they update MaximumBuildLevel. The ingame-param readers
    /// and ReadStorageGrindAndCraftingLevels compare remote array lengths against that value; the
    /// cost and time readers do not depend on it.
    /// </summary>
    private void ReadSwrveConfiguration()
    {
        BaseBuildingUnlockLevel = SWRVE.GetResourceAttribute<int>("BaseBuilding", "BaseBuildingUnlockLevel", 7);

        // Each name is prefixed below to form three keys, for example
        // "BuildLevel_CrystalsGenerator", "BuildCost_CrystalsGenerator" and
        // "BuildTime_CrystalsGenerator".
        string[] AttributesForChanges = new string[]{ 
            "ArmorWorkshop", 
            "CrystalsGenerator", 
            "CoinsMint", 
            "RobotWorkshop", 
            "CrystalsStorage", 
            "CrateBuilder" };

        // Both multipliers default to 1.0, which leaves remote values unscaled. Each multiplier is
        // read once and shared by all six buildings.
        float BuildCostModifier = SWRVE.GetResourceAttribute<float>("BaseBuilding", "BuildCost_Multiplier", 1.0f);
        string BuildCostPreString = "BuildCost_";
        string BuildLevelPreString = "BuildLevel_";
        string BuildTimePreString = "BuildTime_";

        foreach (string BuildLevelAttribute in AttributesForChanges)
        {
            ReadBuildLevelForSwrveBuildingAttribute(BuildLevelPreString + BuildLevelAttribute);
        }

        foreach (string BuildCostAttribute in AttributesForChanges)
        {
            ReadBuildCostForSwrveBuildingAttribute(BuildCostPreString + BuildCostAttribute, BuildCostModifier);
        }

        float BuildTimeModifier = SWRVE.GetResourceAttribute<float>("BaseBuilding", "BuildTime_Multiplier", 1.0f);
        foreach (string BuildTimeAttribute in AttributesForChanges)
        {
            ReadBuildTimeForSwrveBuildingAttribute(BuildTimePreString + BuildTimeAttribute, BuildTimeModifier);
        }

        // These readers run after the level pass, because each applies its array only when the
        // array's length equals the building's possibly updated MaximumBuildLevel.
        ReadArmoryIngameParamsFromSwrve();
        ReadRobotIngameParamsFromSwrve();
        ReadCoinMintIngameParamsFromSwrve();
        ReadStorageGrindAndCraftingLevels();
    }

    /// <summary>
    /// Reads one "xp_hp" string per Armory level (BUILDING_STANDARD_A) and applies them only when
    /// there is more than one string and exactly MaximumBuildLevel of them. ArmoryIngameParams is
    /// first padded to that length with zero boosts and VisualTier 3, numbered on from its last
    /// entry. Entry i then gets the floats parsed from string i with the invariant culture, so the
    /// decimal separator is '.'. For example "0.1_0.25" sets XPBoost 0.1 and HPBoost 0.25. A string
    /// without '_' makes CurrentParams[1] throw, and an unparsable number throws FormatException.
    /// </summary>
    private void ReadArmoryIngameParamsFromSwrve()
    {
        string[] SwrveArmoryParams = SWRVE.GetResourceAttributeArray<string>("BaseBuilding", "ArmoryIngameParams", new string[] { string.Empty });
        if (SwrveArmoryParams.Length > 1)
        {
            for (int i = 0; i < BaseBuildingConfig.Instance.BuildingsConfiguration.Length; ++i)
            {
                BuildingConfig BuildingCfg = BaseBuildingConfig.Instance.BuildingsConfiguration[i];
                if (BuildingCfg.Type == BaseBuildingType.BUILDING_STANDARD_A &&
                    SwrveArmoryParams.Length == BuildingCfg.MaximumBuildLevel)
                {
                    if (BaseBuildingConfig.Instance.ArmoryIngameParams.Count < BuildingCfg.MaximumBuildLevel)
                    {
                        int Diff = BuildingCfg.MaximumBuildLevel - BaseBuildingConfig.Instance.ArmoryIngameParams.Count;
                        // Padding reads the last entry, so the list must already hold at least one
                        // entry.
                        BaseBuildingConfigArmoryBuildingParams CurrentHighestLevelConfig = BaseBuildingConfig.Instance.ArmoryIngameParams[BaseBuildingConfig.Instance.ArmoryIngameParams.Count - 1];
                        for (int LevelIndex = 0; LevelIndex < Diff; LevelIndex++)
                        {
                            BaseBuildingConfigArmoryBuildingParams NewLevelConfig = new BaseBuildingConfigArmoryBuildingParams();

                            NewLevelConfig.Level = CurrentHighestLevelConfig.Level + LevelIndex + 1;
                            NewLevelConfig.XPBoost = 0.0f;
                            NewLevelConfig.HPBoost = 0.0f;
                            NewLevelConfig.VisualTier = 3;

                            BaseBuildingConfig.Instance.ArmoryIngameParams.Add(NewLevelConfig);
                        }
                    }

                    for (int ParamIndex = 0; ParamIndex < SwrveArmoryParams.Length; ParamIndex++)
                    {
                        string[] CurrentParams = SwrveArmoryParams[ParamIndex].Split('_');
                        BaseBuildingConfigArmoryBuildingParams ArmoryParamsForCurrentLevel = BaseBuildingConfig.Instance.ArmoryIngameParams[ParamIndex];
                        ArmoryParamsForCurrentLevel.XPBoost = float.Parse(CurrentParams[0], CultureInfo.InvariantCulture);
                        ArmoryParamsForCurrentLevel.HPBoost = float.Parse(CurrentParams[1], CultureInfo.InvariantCulture);
                        // Writing the local copy back keeps the change whether the element type is
                        // a class or a struct.
                        BaseBuildingConfig.Instance.ArmoryIngameParams[ParamIndex] = ArmoryParamsForCurrentLevel;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies the same rules as the Armory reader to the robot workshop (BUILDING_STANDARD_E).
    /// String i, split on '_', gives DamageBoost and then HPBoost of list entry i, and padding
    /// entries start at zero boosts with VisualTier 3.
    /// </summary>
    private void ReadRobotIngameParamsFromSwrve()
    {
        string[] SwrveRobotIngameParams = SWRVE.GetResourceAttributeArray<string>("BaseBuilding", "RobotWorkshopIngameParams", new string[] { string.Empty });
        if (SwrveRobotIngameParams.Length > 1)
        {
            for (int i = 0; i < BaseBuildingConfig.Instance.BuildingsConfiguration.Length; ++i)
            {
                BuildingConfig BuildingCfg = BaseBuildingConfig.Instance.BuildingsConfiguration[i];
                if (BuildingCfg.Type == BaseBuildingType.BUILDING_STANDARD_E &&
                    SwrveRobotIngameParams.Length == BuildingCfg.MaximumBuildLevel)
                {
                    if (BaseBuildingConfig.Instance.RobotWorkshopIngameParams.Count < BuildingCfg.MaximumBuildLevel)
                    {
                        int Diff = BuildingCfg.MaximumBuildLevel - BaseBuildingConfig.Instance.RobotWorkshopIngameParams.Count;
                        BaseBuildingConfigRobotWorkshopParams CurrentHighestLevelConfig = BaseBuildingConfig.Instance.RobotWorkshopIngameParams[BaseBuildingConfig.Instance.RobotWorkshopIngameParams.Count - 1];
                        for (int LevelIndex = 0; LevelIndex < Diff; LevelIndex++)
                        {
                            BaseBuildingConfigRobotWorkshopParams NewLevelConfig = new BaseBuildingConfigRobotWorkshopParams();

                            NewLevelConfig.Level = CurrentHighestLevelConfig.Level + LevelIndex + 1;
                            NewLevelConfig.DamageBoost = 0.0f;
                            NewLevelConfig.HPBoost = 0.0f;
                            NewLevelConfig.VisualTier = 3;

                            BaseBuildingConfig.Instance.RobotWorkshopIngameParams.Add(NewLevelConfig);
                        }
                    }

                    for (int ParamIndex = 0; ParamIndex < SwrveRobotIngameParams.Length; ParamIndex++)
                    {
                        string[] CurrentParams = SwrveRobotIngameParams[ParamIndex].Split('_');
                        BaseBuildingConfigRobotWorkshopParams RobotParamsForCurrentLevel = BaseBuildingConfig.Instance.RobotWorkshopIngameParams[ParamIndex];
                        RobotParamsForCurrentLevel.DamageBoost = float.Parse(CurrentParams[0], CultureInfo.InvariantCulture);
                        RobotParamsForCurrentLevel.HPBoost = float.Parse(CurrentParams[1], CultureInfo.InvariantCulture);
                        BaseBuildingConfig.Instance.RobotWorkshopIngameParams[ParamIndex] = RobotParamsForCurrentLevel;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The coin mint (BUILDING_STANDARD_C) gets its bonus as a plain float array rather than
    /// strings, with the same length checks and padding as the Armory reader. Value i becomes
    /// CoinDropBonus of list entry i. The new float[1] default again makes an absent attribute fail
    /// the Length &gt; 1 test.
    /// </summary>
    private void ReadCoinMintIngameParamsFromSwrve()
    {
        float[] SwrveCoinMintIngameParams = SWRVE.GetResourceAttributeArray<float>("BaseBuilding", "CoinDropBonusIngameParams", new float[1]);
        if (SwrveCoinMintIngameParams.Length > 1)
        {
            for (int i = 0; i < BaseBuildingConfig.Instance.BuildingsConfiguration.Length; ++i)
            {
                BuildingConfig BuildingCfg = BaseBuildingConfig.Instance.BuildingsConfiguration[i];
                if (BuildingCfg.Type == BaseBuildingType.BUILDING_STANDARD_C &&
                    SwrveCoinMintIngameParams.Length == BuildingCfg.MaximumBuildLevel)
                {
                    if (BaseBuildingConfig.Instance.CoinDropBonusIngameParams.Count < BuildingCfg.MaximumBuildLevel)
                    {
                        int Diff = BuildingCfg.MaximumBuildLevel - BaseBuildingConfig.Instance.CoinDropBonusIngameParams.Count;
                        BaseBuildingConfigCoinDropBonusParams CurrentHighestLevelConfig = BaseBuildingConfig.Instance.CoinDropBonusIngameParams[BaseBuildingConfig.Instance.CoinDropBonusIngameParams.Count - 1];
                        for (int LevelIndex = 0; LevelIndex < Diff; LevelIndex++)
                        {
                            BaseBuildingConfigCoinDropBonusParams NewLevelConfig = new BaseBuildingConfigCoinDropBonusParams();

                            NewLevelConfig.Level = CurrentHighestLevelConfig.Level + LevelIndex + 1;
                            NewLevelConfig.CoinDropBonus = 0.0f;

                            BaseBuildingConfig.Instance.CoinDropBonusIngameParams.Add(NewLevelConfig);
                        }
                    }

                    for (int ParamIndex = 0; ParamIndex < SwrveCoinMintIngameParams.Length; ParamIndex++)
                    {
                        BaseBuildingConfigCoinDropBonusParams RobotParamsForCurrentLevel = BaseBuildingConfig.Instance.CoinDropBonusIngameParams[ParamIndex];
                        RobotParamsForCurrentLevel.CoinDropBonus = SwrveCoinMintIngameParams[ParamIndex];
                        BaseBuildingConfig.Instance.CoinDropBonusIngameParams[ParamIndex] = RobotParamsForCurrentLevel;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Disabled buildings are skipped. A building is updated only when its remote array has more
    /// than one entry (a one-entry array is the default of an absent attribute, as for the other
    /// readers) and exactly MaximumBuildLevel entries.
    /// </summary>
    private void ReadStorageGrindAndCraftingLevels()
    {
        // All three arrays are fetched once, up front, and matched to buildings by type inside the
        // loop. Because of the else-if chain, each enabled building takes at most one branch.
        int[] StorageLevels = SWRVE.GetResourceAttributeArray<int>("BaseBuilding", "CrystalsStorageLevels", new int[1]);
        string[] GrindLevels = SWRVE.GetResourceAttributeArray<string>("BaseBuilding", "CrystalsGeneratorGrindLevels", new string[] { string.Empty });
        float[] CraftLevels = SWRVE.GetResourceAttributeArray<float>("BaseBuilding", "CrateBuilderCraftLevels", new float[1]);
        for (int i = 0; i < BaseBuildingConfig.Instance.BuildingsConfiguration.Length; ++i)
        {
            BuildingConfig BuildingCfg = BaseBuildingConfig.Instance.BuildingsConfiguration[i];
            if( !BuildingCfg.Enabled )
                continue;
            if (BuildingCfg.Type == BaseBuildingType.BUILDING_STANDARD_F && StorageLevels.Length > 1 && StorageLevels.Length == BuildingCfg.MaximumBuildLevel)
            {
                // Pads StorageLevels up to MaximumBuildLevel with copies of the last entry's
                // capacity. The last entry must exist. If the list is already that long or longer,
                // the count is zero or negative and nothing is added.
                int NewLevelsCount = BuildingCfg.MaximumBuildLevel - BuildingCfg.StorageLevels.Count;
                BuildingStorageConfig CurrentHighestLevelConfig = BuildingCfg.StorageLevels[BuildingCfg.StorageLevels.Count - 1];
                for (int LevelIndex = 0; LevelIndex < NewLevelsCount; LevelIndex++)
                {
                    BuildingStorageConfig NewLevelConfig = new BuildingStorageConfig();
                    NewLevelConfig.Level = CurrentHighestLevelConfig.Level + LevelIndex + 1;
                    NewLevelConfig.GrindType = BuildingResourceType.RESOURCE_CRYSTAL;
                    NewLevelConfig.GrindStorageCapacity = CurrentHighestLevelConfig.GrindStorageCapacity;
                    BuildingCfg.StorageLevels.Add(NewLevelConfig);
                }

                // Replaces entries 0 to n-1 with fresh objects numbered 1 to n that hold the
                // remote capacities, all with the crystal grind type. Entries beyond n in a longer
                // list keep their old values. Example: remote [100, 250, 500] with
                // MaximumBuildLevel 3 gives capacities 100, 250 and 500 at levels 1 to 3.
                for (int LevelIndex = 0; LevelIndex < StorageLevels.Length; LevelIndex++)
                {
                    BuildingStorageConfig NewLevelConfig = new BuildingStorageConfig();
                    NewLevelConfig.Level = LevelIndex + 1;
                    NewLevelConfig.GrindType = BuildingResourceType.RESOURCE_CRYSTAL;
                    NewLevelConfig.GrindStorageCapacity = StorageLevels[LevelIndex];
                    BuildingCfg.StorageLevels[LevelIndex] = NewLevelConfig;
                }
            }
            else if (BuildingCfg.Type == BaseBuildingType.BUILDING_STANDARD_B && GrindLevels.Length > 1 && GrindLevels.Length == BuildingCfg.MaximumBuildLevel)
            {
                // Padding copies the last grind entry's amount, time-unit count and unit.
                int NewLevelsCount = BuildingCfg.MaximumBuildLevel - BuildingCfg.GrindLevels.Count;
                BuildingGrindConfig CurrentHighestLevelConfig = BuildingCfg.GrindLevels[BuildingCfg.GrindLevels.Count - 1];
                for (int LevelIndex = 0; LevelIndex < NewLevelsCount; LevelIndex++)
                {
                    BuildingGrindConfig NewLevelConfig = new BuildingGrindConfig();
                    NewLevelConfig.Level = CurrentHighestLevelConfig.Level + LevelIndex + 1;
                    NewLevelConfig.AmountPerTime = CurrentHighestLevelConfig.AmountPerTime;
                    NewLevelConfig.TimeUnitsAmount = CurrentHighestLevelConfig.TimeUnitsAmount;
                    NewLevelConfig.TimeUnit = CurrentHighestLevelConfig.TimeUnit;
                    BuildingCfg.GrindLevels.Add(NewLevelConfig);
                }

                // Each grind string has three '_'-separated parts: a float amount, an integer
                // count of time units and a unit abbreviation for
                // BaseController.StringAbrevToTimeUnit. For example a string starting "2.5_10_"
                // gives AmountPerTime 2.5 per 10 of that unit. Fewer than three parts make
                // CurrentParams[2] throw, and int.Parse here uses the current culture, unlike the
                // float parse.
                for (int LevelIndex = 0; LevelIndex < GrindLevels.Length; LevelIndex++)
                {
                    string[] CurrentParams = GrindLevels[LevelIndex].Split('_');
                    TimeUnit Unit = TimeUnit.TIMEUNIT_SECOND;
                    Unit = BaseController.StringAbrevToTimeUnit(CurrentParams[2]);
                    BuildingGrindConfig NewLevelConfig = new BuildingGrindConfig();
                    NewLevelConfig.Level = LevelIndex + 1;
                    NewLevelConfig.AmountPerTime = float.Parse(CurrentParams[0], CultureInfo.InvariantCulture);
                    NewLevelConfig.TimeUnitsAmount = int.Parse(CurrentParams[1]);
                    NewLevelConfig.TimeUnit = Unit;
                    BuildingCfg.GrindLevels[LevelIndex] = NewLevelConfig;
                }
            }
            else if (BuildingCfg.Type == BaseBuildingType.BUILDING_STANDARD_G && CraftLevels.Length > 1 && CraftLevels.Length == BuildingCfg.MaximumBuildLevel)
            {
                // Applies the same padding and overwrite to the crate builder, whose remote floats
                // become CraftingTimeDecreseFactorAmount of levels 1 to n.
                int NewLevelsCount = BuildingCfg.MaximumBuildLevel - BuildingCfg.CraftLevels.Count;
                BuildingCraftConfig CurrentHighestLevelConfig = BuildingCfg.CraftLevels[BuildingCfg.CraftLevels.Count - 1];
                for (int LevelIndex = 0; LevelIndex < NewLevelsCount; LevelIndex++)
                {
                    BuildingCraftConfig NewLevelConfig = new BuildingCraftConfig();
                    NewLevelConfig.Level = CurrentHighestLevelConfig.Level + LevelIndex + 1;
                    NewLevelConfig.CraftingTimeDecreseFactorAmount = CurrentHighestLevelConfig.CraftingTimeDecreseFactorAmount;
                    BuildingCfg.CraftLevels.Add(NewLevelConfig);
                }
                for (int LevelIndex = 0; LevelIndex < CraftLevels.Length; LevelIndex++)
                {
                    BuildingCraftConfig NewLevelConfig = new BuildingCraftConfig();
                    NewLevelConfig.Level = LevelIndex + 1;
                    NewLevelConfig.CraftingTimeDecreseFactorAmount = CraftLevels[LevelIndex];
                    BuildingCfg.CraftLevels[LevelIndex] = NewLevelConfig;
                }
            }
        }
    }


    /// <summary>
    /// For each enabled building, builds arrays that hold every level list slotted at Level - 1, so
    /// callers can index by level directly, and then adds the building to
    /// BuildingsConfigurationDictionary by type. Each list's Level values must run from 1 to Count
    /// with no gaps or repeats. A Level of 0 or above Count throws IndexOutOfRangeException, and a
    /// repeat leaves some other slot null. Two enabled buildings of the same Type make
    /// Dictionary.Add throw ArgumentException.
    /// </summary>
    private void CacheBuildingConfigs()
    {
        // Index tracks the foreach position, so the writes go through the array slot. That stores
        // the results in the array element even if BuildingConfig is a value type.
        int Index = 0;
        foreach (BuildingConfig Config in BaseBuildingConfig.Instance.BuildingsConfiguration)
        {
			if( !Config.Enabled )
			{
				// Disabled buildings still advance Index so later slots stay aligned, but they get
				// no arrays and no dictionary entry.
				++Index;
				continue;
			}
			
            //copy _BuildLevels
            BaseBuildingConfig.Instance.BuildingsConfiguration[Index].BuildLevelsAsArray = new BuildingLevelConfig[Config.BuildLevels.Count];            
            foreach (BuildingLevelConfig Level in Config.BuildLevels)
            {
                BaseBuildingConfig.Instance.BuildingsConfiguration[Index].BuildLevelsAsArray[Level.Level - 1] = Level;
            }

            //copy _BuildTimes
            BaseBuildingConfig.Instance.BuildingsConfiguration[Index].BuildTimesAsArray = new BuildingTimeConfig[Config.BuildTimes.Count];
            foreach (BuildingTimeConfig Time in Config.BuildTimes)
            {
                BaseBuildingConfig.Instance.BuildingsConfiguration[Index].BuildTimesAsArray[Time.Level - 1] = Time;
            }

            //copy _BuildPrices
            BaseBuildingConfig.Instance.BuildingsConfiguration[Index].BuildPricesAsArray = new BuildingPriceConfig[Config.BuildPrices.Count];
            foreach (BuildingPriceConfig Price in Config.BuildPrices)
            {
                BaseBuildingConfig.Instance.BuildingsConfiguration[Index].BuildPricesAsArray[Price.Level - 1] = Price;
            }

            //copy _GrindLevels
            BaseBuildingConfig.Instance.BuildingsConfiguration[Index].GrindLevelsAsArray = new BuildingGrindConfig[Config.GrindLevels.Count];
            foreach (BuildingGrindConfig Grind in Config.GrindLevels)
            {
                BaseBuildingConfig.Instance.BuildingsConfiguration[Index].GrindLevelsAsArray[Grind.Level - 1] = Grind;
            }

            //copy _StorageLevels
            BaseBuildingConfig.Instance.BuildingsConfiguration[Index].StorageLevelsAsArray = new BuildingStorageConfig[Config.StorageLevels.Count];
            foreach (BuildingStorageConfig Storage in Config.StorageLevels)
            {
                BaseBuildingConfig.Instance.BuildingsConfiguration[Index].StorageLevelsAsArray[Storage.Level - 1] = Storage;
            }

            //copy _CraftLevels
            BaseBuildingConfig.Instance.BuildingsConfiguration[Index].CraftLevelsAsArray = new BuildingCraftConfig[Config.CraftLevels.Count];
            foreach (BuildingCraftConfig Craft in Config.CraftLevels)
            {
                BaseBuildingConfig.Instance.BuildingsConfiguration[Index].CraftLevelsAsArray[Craft.Level - 1] = Craft;
            }

            BuildingsConfigurationDictionary.Add(Config.Type, BaseBuildingConfig.Instance.BuildingsConfiguration[Index]);
            ++Index;
        }
    }
}
