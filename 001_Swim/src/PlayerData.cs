using System;
using System.Collections.Generic;

/// <summary>
/// The player's saved record. GameData reads and writes it and savePlayerData stores it as JSON
/// (JsonUtility: public fields only, so maps are kept as lists of entries). Each area adds the
/// fields its files use.
/// </summary>
[Serializable]
public class PlayerData
{
    [Serializable]
    public class LastTournamentResult
    {
        public int tournamentId;
        // -1 means no result for this event level.
        public int playerPosition = -1;
        public int playerScore;
        public float swimAccountId;
    }

    [Serializable]
    public class IntEntry
    {
        public int key;
        public int value;
    }

    [Serializable]
    public class FloatEntry
    {
        public int key;
        public float value;
    }

    [Serializable]
    public class StringIntEntry
    {
        public string key;
        public int value;
    }

    [Serializable]
    public class LeaderboardLayoutEntry
    {
        public int leaderboardId;
        public List<uint> accountIds = new List<uint>();
        public List<int> positions = new List<int>();
        public List<LeaderboardStatus> statuses = new List<LeaderboardStatus>();
    }

    // Player
    public string playerName = string.Empty;
    // The Facebook account the player signed in with (empty when never signed in).
    public string facebookId = string.Empty;
    public int playerLevel = 1;
    // XP gathered towards the next level.
    public int playerXp;
    public int rankPoints;
    public int pioneerClassEquipped;
    public WeaponIds activeWeapon = WeaponIds.WEAPON_PLAYER_DEFAULT;
    // The three gear slots; a new player starts with the first three items.
    public List<SkillIds> activeSkills = new List<SkillIds> { SkillIds.PLAYER_SKILL_GRENADE, SkillIds.PLAYER_SKILL_FREEZING_GRENADE, SkillIds.PLAYER_SKILL_FRAG_MINEFIELD };
    public List<StringIntEntry> skillLevels = new List<StringIntEntry>();
    // Skill cards found and not yet spent on upgrades.
    public List<StringIntEntry> skillTokens = new List<StringIntEntry>();
    // Skills unlocked by being bought rather than by the player's level.
    public List<string> boughtSkillIds = new List<string>();

    // Currencies
    public int coins;
    public int gems;

    // Settings
    public bool soundEnabled = true;
    public bool musicEnabled = true;
    public float musicVolume = 1f;
    public float sfxVolume = 1f;
    public bool allowedNotifications = true;

    // Campaign progress (-1: no level completed yet)
    public int highestCompletedLevel = -1;
    public List<IntEntry> completedOptionalObjectives = new List<IntEntry>();
    // Stars obtained: key is the level, value the star condition index.
    public List<IntEntry> obtainedMissionStars = new List<IntEntry>();

    // Tutorials
    public bool tutorialFirstGameplayCompleted;
    public bool tutorialSecondGameplayCompleted;
    public bool tutorialAbilityUpgradeCompleted;
    public bool tutorialGearUpgradeCompleted;
    public bool tutorialDailyRewardsCompleted;

    // Achievements
    public bool achievementExplorerUnlocked;
    public bool achievementPragmaticUnlocked;
    public bool junglePlanetFinished;
    public bool desertPlanetFinished;
    public bool arcticPlanetFinished;
    public bool weaponDefaultUnlocked;
    public bool weaponFlamerUnlocked;
    public bool weaponShotgunUnlocked;
    public bool weaponLaserGunUnlocked;
    public bool weaponTeslaGunUnlocked;
    public bool weaponHandCannonUnlocked;
    public bool weaponMachineGunUnlocked;
    public bool weaponPlasmaEmitterUnlocked;
    public bool weaponRayGunUnlocked;
    public bool weaponPulseCarbineUnlocked;
    public bool weaponEnergyShotgunUnlocked;

    // Trophies (their progress; TrophiesManager counts it)
    public TrophiesCollection trophies = new TrophiesCollection();
    // Set when an anti-cheat detector caught the player (HackAlert)
    public bool isCheatingPlayer;

    // Live events and tournaments
    public long liveEventEndTimestamp;
    public long lastTournamentEndTimestamp;
    public long liveEventNotificationTimestamp;
    public int liveEventsOfferCounter;
    public int liveEventPlayedCount;
    public List<IntEntry> liveEventsProgress = new List<IntEntry>();
    public List<int> finishedLiveEvents = new List<int>();
    public List<FloatEntry> liveEventBestTimes = new List<FloatEntry>();
    public List<StringIntEntry> tournamentLeagueIndexes = new List<StringIntEntry>();
    // Indexed by event level.
    public List<LastTournamentResult> lastLiveEventTournamentsResults = new List<LastTournamentResult>();
    public List<SWIMManager.TournamentEndMessage> tournamentEndMessages = new List<SWIMManager.TournamentEndMessage>();
    public float lastValidSWIMAccountID;
    public int tournament1stPlaceCount;
    public List<LeaderboardLayoutEntry> leaderboardLayouts = new List<LeaderboardLayoutEntry>();

    // Daily rewards: the last collected day of the daily list (-1 before the first), when it was
    // collected (system time) with the difference of system and player time then, how often the
    // list was completed, the days collected in a row toward the bonus chest.
    public int lastDailyReward = -1;
    public long lastDailyRewardTimestamp;
    public long playerTimeDiff;
    public int lastDailyRewardEndedTimes;
    public int dailyChestCount;
    // Event calendar: the calendar last shown, its collected days, the calendar whose popup was seen.
    public string lastCollectedCalendar = string.Empty;
    public List<string> collectedCalendarDays = new List<string>();
    public string lastSawCalendarPopup = string.Empty;

    // Shop offers
    public long customOfferTimestamp;
    public int displayedCustomOfferIndex;
    public long specialOfferTimestamp;
    public string specialOfferIdSuffix = string.Empty;
    public string specialOfferName = string.Empty;
    public List<string> specialOfferItems = new List<string>();
    public int displayedSpecialOfferCostCents;
    public int displayedSpecialOfferIndex;
    public string savedCardsBundleOfferIdSuffix = string.Empty;
    public string savedCardsBundleOfferName = string.Empty;
    public List<string> savedCardsBundleOfferCards = new List<string>();
    public string lastDisplayedCardsBundleOffer = string.Empty;
    public List<string> seenSpecialOfferIds = new List<string>();
    public List<string> verifiedPurchasesIds = new List<string>();
    public List<string> restoredPurchasesIds = new List<string>();
    public List<string> achievementsForOffer = new List<string>();
    // Store purchases: how many and how many dollars, when the last was, and the store transactions whose items were granted
    public int totalNumberOfPurchasedIAPS;
    public float totalUSDSpent;
    public long lastIAPTimestamp;
    public List<float> verifiedPurchasesDollarPrices = new List<float>();
    public List<string> consumedTransactionIds = new List<string>();
    // Offers whose popup the player has seen (their suffixes).
    public List<string> seenOfferPopups = new List<string>();
    // The welcome offer popups closed by the player; the achievement offer shown in the shop and when it started.
    public bool sawWelcomeOfferPopup1;
    public bool sawWelcomeOfferPopup3;
    public string currentlyDisplayedAchievementOffer = string.Empty;
    public long achievementOfferTimestamp;

    // Crystals: the balance, and the crystal slots of each level already collected (key: level, value: slot)
    public int crystals;
    public List<IntEntry> collectedCrystals = new List<IntEntry>();

    // Space base: its slots, crafting and tutorial, the offer and hint flags of the menu
    public BaseBuilderData baseBuilderData = new BaseBuilderData();
    public bool sawBaseBuildingUpgradeOffer1;
    public bool showCraftingMenuOnBaseEnter;
    public bool baseUnlockedNotificationSeen;
}
