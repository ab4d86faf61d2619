using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Scene-persistent singleton holding the player's saved record (PlayerData) and the state of the
/// session being played. The record is loaded in Awake from playerdata.json under
/// Application.persistentDataPath and written back by savePlayerData.
/// </summary>
public class GameData : MonoBehaviour
{
    /// <summary>
    /// Positions and movement arrows of a leaderboard's players, keyed by account id, as last shown.
    /// </summary>
    public class LeaderboardLayout
    {
        public Dictionary<uint, int> playersPositions = new Dictionary<uint, int>();
        public Dictionary<uint, LeaderboardStatus> playersStatus = new Dictionary<uint, LeaderboardStatus>();
    }

    private const string PLAYER_DATA_FILE_NAME = "playerdata.json";
    private const float GLOBAL_VOLUME_FADE_TIME = 0.5f;

    private enum SessionType
    {
        MISSION,
        HORDE,
        BOSSFIGHT,
        COOP,
        VERSUS,
    }

    // Set as the scene would.
    public PioneerSkills skills;
    public GalaxyCampaign campaign;
    public float multiplayerEnemyHealthScale = 1f;

    private static GameData instance = null;

    private PlayerData _data;
    private PlayerExperienceConfig _experienceConfig;

    // Session
    private SessionType _sessionType = SessionType.MISSION;
    private LiveEvent _sessionLiveEvent;
    private int _sessionLevel;
    // A mission given by the scene itself (the base's defence mission) instead of the campaign's.
    private Mission _sessionMission;
    private List<SessionPlayerGhostData> _sessionGhosts = new List<SessionPlayerGhostData>();
    private float _sessionStartTime;
    private int _sessionKillCount;
    private int _sessionEnemySpawnCount;
    private int _sessionFailureCount;
    private Dictionary<int, int> _sessionItemsUsed = new Dictionary<int, int>();
    private Dictionary<KeyValuePair<GameCurrency, CoinsSources>, int> _sessionCollectibles = new Dictionary<KeyValuePair<GameCurrency, CoinsSources>, int>();
    private float _sessionLowestHealthPercentage = 100f;
    private int _sessionAttackButtonUse;
    private bool _sessionShotFromGun;
    private float _playerHealthAtTheEndOfMission;

    // Android back button
    private Action _androidBackButtonAction;
    private bool _androidBackButtonDisabled;

    // Global volume (1 = the player's volumes, 0 = silent)
    private float _globalVolume = 1f;
    private Coroutine _globalVolumeFade;

    public static GameData Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        // The first instance wins and survives scene loads; any later copy destroys itself.
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            loadPlayerData();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    #region Saving

    private static string getPlayerDataPath()
    {
        return Path.Combine(Application.persistentDataPath, PLAYER_DATA_FILE_NAME);
    }

    /// <summary>
    /// Reads the saved record; a player without one starts with a new record.
    /// </summary>
    private void loadPlayerData()
    {
        string path = getPlayerDataPath();
        PlayerData loaded = null;
        if (File.Exists(path))
        {
            loaded = JsonUtility.FromJson<PlayerData>(File.ReadAllText(path));
        }
        _data = loaded != null ? loaded : new PlayerData();
        addTrophiesFromConfig();
    }

    /// <summary>
    /// A record without trophies (a new player's) starts with the game's trophies
    /// (Resources/Config/Trophies), none progressed.
    /// </summary>
    private void addTrophiesFromConfig()
    {
        TrophiesConfig config = Resources.Load<TrophiesConfig>("Config/Trophies");
        if (config != null && _data.trophies.TrophiesDictionary.Count == 0)
        {
            _data.trophies = JsonUtility.FromJson<TrophiesCollection>(JsonUtility.ToJson(config.Trophies));
        }
    }

    public void savePlayerData()
    {
        string path = getPlayerDataPath();
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, JsonUtility.ToJson(_data));
    }

    public string getPlayerDataAsBase64()
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonUtility.ToJson(_data)));
    }

    /// <summary>
    /// Replaces the record with the one encoded in profile and saves it.
    /// </summary>
    public void setPlayerDataFromBase64(string profile)
    {
        PlayerData loaded = JsonUtility.FromJson<PlayerData>(Encoding.UTF8.GetString(Convert.FromBase64String(profile)));
        if (loaded == null)
        {
            throw new ArgumentException("The profile holds no player data.", "profile");
        }
        _data = loaded;
        savePlayerData();
    }

    #endregion

    #region Player

    public string getPlayerName()
    {
        return _data.playerName;
    }

    /// <summary>
    /// Stores the player's name and saves.
    /// </summary>
    public void setPlayerName(string playerName)
    {
        _data.playerName = playerName;
        savePlayerData();
    }

    /// <summary>
    /// The Facebook id the player signed in with; empty when the player never signed in.
    /// </summary>
    public string GetPlayerFaceBookID()
    {
        return _data.facebookId;
    }

    /// <summary>
    /// Names for computer-played opponents.
    /// </summary>
    public List<string> getPlayerNames()
    {
        if (_playerNamesConfig == null)
        {
            _playerNamesConfig = Resources.Load<PlayerNamesConfig>("Config/PlayerNames");
        }
        // A new list each call: the callers remove the names already taken from it.
        return new List<string>(_playerNamesConfig.names);
    }

    private PlayerNamesConfig _playerNamesConfig;

    public int getPlayerLevel()
    {
        return _data.playerLevel;
    }

    public int getPlayerRankPoints()
    {
        return _data.rankPoints;
    }

    public void addPlayerRankPoints(int rankPointsEarned)
    {
        int rankLevel = getPlayerRankLevel();
        _data.rankPoints += rankPointsEarned;
        if (getPlayerRankLevel() > rankLevel)
        {
            _rankUpToShow = true;
        }
    }

    /// <summary>The rank level that the player's rank points reach (LeaderboardController's levels).</summary>
    public int getPlayerRankLevel()
    {
        return LeaderboardController.getRankLevel(_data.rankPoints);
    }

    // True from a rank-up until the rank-up popup is asked for.
    private bool _rankUpToShow;

    /// <summary>
    /// True once after rank points raised the player's rank level: the caller shows the rank-up
    /// popup, and later calls answer false until the next rank-up.
    /// </summary>
    public bool shouldShowRankUpPopup()
    {
        bool show = _rankUpToShow;
        _rankUpToShow = false;
        return show;
    }

    public int GetPioneerClassEquipped()
    {
        return _data.pioneerClassEquipped;
    }

    /// <summary>The icon of the class's card (the skill card limited to that class).</summary>
    public Sprite GetPlayerClassCardIcon(EPlayerClassType classType)
    {
        return skills.PlayerClassSkills.Find(x => x.LimitedToClass == classType).Icon;
    }

    public PioneerSkills getSkills()
    {
        return skills;
    }

    /// <summary>
    /// The zero-based upgrade level of a skill; 0 for a skill never upgraded.
    /// </summary>
    public int getSkillLevel(string id)
    {
        PlayerData.StringIntEntry entry = _data.skillLevels.Find(x => x.key == id);
        return entry != null ? entry.value : 0;
    }

    /// <summary>
    /// The cards of a skill that the player holds toward its next upgrade.
    /// </summary>
    public int getTokenCount(string id)
    {
        PlayerData.StringIntEntry entry = _data.skillTokens.Find(x => x.key == id);
        return entry != null ? entry.value : 0;
    }

    /// <summary>
    /// Adds cards of a skill toward its next upgrade.
    /// </summary>
    public void addTokens(string id, int amount)
    {
        PlayerData.StringIntEntry entry = _data.skillTokens.Find(x => x.key == id);
        if (entry == null)
        {
            entry = new PlayerData.StringIntEntry { key = id };
            _data.skillTokens.Add(entry);
        }
        entry.value += amount;
    }

    public bool isSkillBought(string id)
    {
        return _data.boughtSkillIds.Contains(id);
    }

    public SkillIds[] getActiveSkills()
    {
        return _data.activeSkills.ToArray();
    }

    public WeaponSpecs getActiveWeapon()
    {
        return ListConfig<WeaponSpecs, WeaponIds>.getSpecs(_data.activeWeapon);
    }

    public TrophiesCollection getTrophies()
    {
        return _data.trophies;
    }

    /// <summary>The player's progress on the trophy of trophy's id; 0 for one the record lacks.</summary>
    public int GetTrophyProgress(Trophy trophy)
    {
        Trophy saved;
        return _data.trophies.TrophiesDictionary.TryGetValue(trophy.Id, out saved) ? saved.Progress : 0;
    }

    /// <summary>
    /// Sends the player's skill state (cards and levels) to analytics as user attributes.
    /// </summary>
    public void SendSkillStatusEvent()
    {
        SWRVE.SendUserAttributes();
    }

    #endregion

    #region Currencies

    public int getCoins()
    {
        return _data.coins;
    }

    public int getGems()
    {
        return _data.gems;
    }

    /// <summary>
    /// Adds coins. source names where they came from for analytics.
    /// </summary>
    public void addCoins(int amount, string source, bool sendAnalytics)
    {
        if (amount < 0)
        {
            throw new ArgumentOutOfRangeException("amount", "Cannot add a negative amount of coins.");
        }
        _data.coins += amount;
    }

    public void addGems(int amount, string source, bool sendAnalytics)
    {
        if (amount < 0)
        {
            throw new ArgumentOutOfRangeException("amount", "Cannot add a negative amount of gems.");
        }
        _data.gems += amount;
    }

    /// <summary>
    /// Callers check getCoins first; spending more than the player has is refused.
    /// </summary>
    public void spendCoins(int coins)
    {
        if (coins < 0 || coins > _data.coins)
        {
            throw new InvalidOperationException("Cannot spend " + coins + " coins with " + _data.coins + ".");
        }
        _data.coins -= coins;
    }

    public void spendGems(int amount)
    {
        if (amount < 0 || amount > _data.gems)
        {
            throw new InvalidOperationException("Cannot spend " + amount + " gems with " + _data.gems + ".");
        }
        _data.gems -= amount;
    }

    /// <summary>
    /// Called when a spend is refused for want of coins: the shop tells the player how many are
    /// missing and offers to open the shop.
    /// </summary>
    public void notEnoughCoinsForPurchase(int missingCoins)
    {
        ShopManager.Instance.ShowNotEnoughCurrencyPopup("NOT_ENOUGH_COINS", missingCoins);
    }

    public void notEnoughGemsForPurchase(int missingGems)
    {
        ShopManager.Instance.ShowNotEnoughCurrencyPopup("NOT_ENOUGH_GEMS", missingGems);
    }

    #endregion

    #region Settings

    public bool isSoundEnabled()
    {
        return _data.soundEnabled;
    }

    public bool isMusicEnabled()
    {
        return _data.musicEnabled;
    }

    /// <summary>
    /// Stores both options, applies them to the playing sources and saves.
    /// </summary>
    public void setSoundOptions(bool soundEnabled, bool musicEnabled)
    {
        _data.soundEnabled = soundEnabled;
        _data.musicEnabled = musicEnabled;
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.settingsChanged();
        }
        savePlayerData();
    }

    /// <summary>
    /// Music volume, from 0 to 1.
    /// </summary>
    public float GetMsxVolume()
    {
        return _data.musicVolume;
    }

    /// <summary>
    /// Sound effects volume, from 0 to 1.
    /// </summary>
    public float GetSfxVolume()
    {
        return _data.sfxVolume;
    }

    public bool allowedNotifications
    {
        get { return _data.allowedNotifications; }
        set { _data.allowedNotifications = value; }
    }

    /// <summary>
    /// While set, FadeOutGlobalVolume keeps the volume up (the results screen pauses the game with
    /// sound on).
    /// </summary>
    public bool GlobalFadeOutVolumeDisabled { get; set; }

    public void FadeOutGlobalVolume()
    {
        if (GlobalFadeOutVolumeDisabled)
        {
            return;
        }
        fadeGlobalVolumeTo(0f);
    }

    public void FadeInGlobalVolume()
    {
        fadeGlobalVolumeTo(1f);
    }

    private void fadeGlobalVolumeTo(float target)
    {
        if (_globalVolumeFade != null)
        {
            StopCoroutine(_globalVolumeFade);
        }
        _globalVolumeFade = StartCoroutine(fadeGlobalVolume(target));
    }

    // Runs on unscaled time, because the game pauses with timeScale 0 right after fading out.
    private IEnumerator fadeGlobalVolume(float target)
    {
        while (_globalVolume != target)
        {
            float step = Time.unscaledDeltaTime / GLOBAL_VOLUME_FADE_TIME;
            _globalVolume = Math.Abs(target - _globalVolume) <= step ? target : _globalVolume + Math.Sign(target - _globalVolume) * step;
            applyGlobalVolume();
            yield return null;
        }
        _globalVolumeFade = null;
    }

    // The same mixer parameters and ranges AudioManager sets at start, scaled by the global volume.
    private void applyGlobalVolume()
    {
        AudioManager audioManager = AudioManager.Instance;
        if (audioManager == null || audioManager.AudioMixerRef == null)
        {
            return;
        }
        audioManager.AudioMixerRef.SetFloat("MsxVolume", audioManager.FloatToDb(GetMsxVolume() * _globalVolume, 30));
        audioManager.AudioMixerRef.SetFloat("SfxVolume", audioManager.FloatToDb(GetSfxVolume() * _globalVolume, 20));
    }

    #endregion

    #region Android back button

    /// <summary>
    /// The action the back button runs; null gives back its default behaviour.
    /// </summary>
    public void setAndroidBackButtonAction(Action action)
    {
        _androidBackButtonAction = action;
        _androidBackButtonDisabled = false;
    }

    /// <summary>The back action set now (null when none).</summary>
    public Action getAndroidBackButton()
    {
        return _androidBackButtonAction;
    }

    public void disableAndroidBackButton()
    {
        _androidBackButtonDisabled = true;
    }

    /// <summary>
    /// Runs the back action that is set, if any. True when the back key was dealt with: by the
    /// action, or swallowed while the back button is disabled.
    /// </summary>
    public bool executeAndroidBackButtonAction()
    {
        if (_androidBackButtonDisabled)
        {
            return true;
        }
        if (_androidBackButtonAction != null)
        {
            _androidBackButtonAction();
            return true;
        }
        return false;
    }

    #endregion

    #region Session

    private void startLiveEventSession(SessionType type, LiveEvent liveEvent)
    {
        _sessionType = type;
        _sessionLiveEvent = liveEvent;
        _sessionMission = null;
        _sessionGhosts = new List<SessionPlayerGhostData>();
        _sessionFailureCount = 0;
    }

    public void setHordeSession(LiveEvent liveEvent)
    {
        startLiveEventSession(SessionType.HORDE, liveEvent);
    }

    public void setBossFightEventSession(LiveEvent liveEvent)
    {
        startLiveEventSession(SessionType.BOSSFIGHT, liveEvent);
    }

    public void setCoopEventSession(LiveEvent liveEvent)
    {
        startLiveEventSession(SessionType.COOP, liveEvent);
    }

    public void setVersusEventSession(LiveEvent liveEvent)
    {
        startLiveEventSession(SessionType.VERSUS, liveEvent);
    }

    public void addSessionGhost(SessionPlayerGhostData ghost)
    {
        // The ghost's slot in the session: its spawned player finds its skills by it.
        ghost.index = _sessionGhosts.Count;
        _sessionGhosts.Add(ghost);
    }

    public List<SessionPlayerGhostData> getSessionsGhostData()
    {
        return _sessionGhosts;
    }

    public int getSessionGhostCount()
    {
        return _sessionGhosts.Count;
    }

    public LiveEvent getSessionLiveEvent()
    {
        return _sessionLiveEvent;
    }

    public bool isLiveEventSession()
    {
        return _sessionLiveEvent != null;
    }

    public bool isHordeSession()
    {
        return isLiveEventSession() && _sessionType == SessionType.HORDE;
    }

    public bool isLiveEventCoop()
    {
        return isLiveEventSession() && _sessionType == SessionType.COOP;
    }

    public bool isLiveEventVersus()
    {
        return isLiveEventSession() && _sessionType == SessionType.VERSUS;
    }

    /// <summary>
    /// Coop and versus sessions are played with other (ghost) players.
    /// </summary>
    public bool isMultiplayerSession()
    {
        return isLiveEventCoop() || isLiveEventVersus();
    }

    /// <summary>
    /// The map of the live event being played, loaded from its mapConfig on first use.
    /// </summary>
    public LiveEventLevelConfig getEventLevelConfig()
    {
        if (_sessionLiveEvent == null)
        {
            return null;
        }
        if (_sessionLiveEvent.levelConfig == null)
        {
            _sessionLiveEvent.levelConfig = Resources.Load<LiveEventLevelConfig>(_sessionLiveEvent.mapConfig);
        }
        return _sessionLiveEvent.levelConfig;
    }

    /// <summary>
    /// The zero-based campaign level of the session.
    /// </summary>
    public int getSessionLevel()
    {
        return _sessionLevel;
    }

    public PlanetIds getSessionPlanet()
    {
        if (isLiveEventSession())
        {
            return getEventLevelConfig().planetTypeId;
        }
        return campaign.GetPlanetType(getTotalMissionNo());
    }

    /// <summary>
    /// The campaign mission being played; a live event plays no campaign mission.
    /// </summary>
    public Mission GetCurrentMission()
    {
        if (isLiveEventSession())
        {
            return null;
        }
        if (_sessionMission != null)
        {
            return _sessionMission;
        }
        int missionNumber = getTotalMissionNo();
        int chapterNumber = campaign.GetMissionChapterNumber(missionNumber);
        return campaign.GetChapter(chapterNumber).Missions[missionNumber - campaign.GetChapterFirstPlanetNumber(chapterNumber)];
    }

    /// <summary>
    /// Boss levels are campaign levels; a live event map is none.
    /// </summary>
    public bool isBossLevel(int level)
    {
        if (isLiveEventSession())
        {
            return false;
        }
        return campaign.IsBossFight(level + 1);
    }

    /// <summary>
    /// A level played with other (ghost) players: the coop and versus sessions.
    /// </summary>
    public bool isMultiplayerMission(int level)
    {
        return isMultiplayerSession();
    }

    /// <summary>
    /// The session's mission number across all chapters (1-based).
    /// </summary>
    public int getTotalMissionNo()
    {
        return _sessionLevel + 1;
    }

    /// <summary>
    /// The chapter (1-based) of the session's mission.
    /// </summary>
    public int getCurrentChapterNumber()
    {
        return campaign.GetMissionChapterNumber(getTotalMissionNo());
    }

    /// <summary>
    /// A level's cutscene shows while the level has not been completed yet.
    /// </summary>
    public bool shouldShowCutscene()
    {
        return !isLiveEventSession() && _data.highestCompletedLevel < _sessionLevel;
    }

    /// <summary>
    /// Enemy health and damage scale by the live event's multipliers, or by the mission's.
    /// </summary>
    public float getHealthDifficultyMultiplier()
    {
        if (isLiveEventSession())
        {
            return _sessionLiveEvent.difficultyHealthMultiplier;
        }
        return GetCurrentMission().HealthDifficultyMultiplier;
    }

    public float getDamageDifficultyMultiplier()
    {
        if (isLiveEventSession())
        {
            return _sessionLiveEvent.difficultyDamageMultiplier;
        }
        return GetCurrentMission().DamageDifficultyMultiplier;
    }

    /// <summary>
    /// Called when a level's play starts (also on a retry): clears the per-play statistics.
    /// </summary>
    public void sessionStarted()
    {
        _sessionStartTime = Time.time;
        _sessionKillCount = 0;
        _sessionEnemySpawnCount = 0;
        _sessionItemsUsed.Clear();
        _sessionCollectibles.Clear();
        _playerHealthAtTheEndOfMission = 0f;
        _sessionLowestHealthPercentage = 100f;
        _sessionAttackButtonUse = 0;
        _sessionShotFromGun = false;
        if (!isLiveEventSession() && _sessionMission == null)
        {
            LastMissionNumberPlayedThisSession = getTotalMissionNo();
            CompletedCurrentLevelFirstTime = false;
        }
    }

    /// <summary>
    /// Seconds of game time since sessionStarted.
    /// </summary>
    public int getSessionLength()
    {
        return (int)(Time.time - _sessionStartTime);
    }

    public void recordKill(EnemyIds enemyId, GameObject enemy)
    {
        _sessionKillCount++;
    }

    public int getSessionKillCount()
    {
        return _sessionKillCount;
    }

    public void IncreaseEnemySpawnCount()
    {
        _sessionEnemySpawnCount++;
    }

    public void DecreaseEnemySpawnCount()
    {
        _sessionEnemySpawnCount--;
    }

    public int GetSessionEnemySpawnCount()
    {
        return _sessionEnemySpawnCount;
    }

    /// <summary>
    /// A death ends the play as a failure; the count runs over the retries of the same session.
    /// </summary>
    public void recordDeath()
    {
        _sessionFailureCount++;
    }

    public int GetFailureCountInCurrentMission()
    {
        return _sessionFailureCount;
    }

    public void recordItemUsed(int skillIndex)
    {
        int used;
        _sessionItemsUsed.TryGetValue(skillIndex, out used);
        _sessionItemsUsed[skillIndex] = used + 1;
    }

    public int getItemUsed(int skillIndex)
    {
        int used;
        _sessionItemsUsed.TryGetValue(skillIndex, out used);
        return used;
    }

    /// <summary>
    /// Currency picked up during play, counted by currency and source; the results grant it.
    /// </summary>
    public void recordCollectible(GameCurrency currencyType, int currencyAmount, CoinsSources coinSource)
    {
        KeyValuePair<GameCurrency, CoinsSources> key = new KeyValuePair<GameCurrency, CoinsSources>(currencyType, coinSource);
        int collected;
        _sessionCollectibles.TryGetValue(key, out collected);
        _sessionCollectibles[key] = collected + currencyAmount;
    }

    /// <summary>
    /// The currency picked up during play, from every source.
    /// </summary>
    public int getSessionCollected(GameCurrency currencyType)
    {
        int total = 0;
        foreach (KeyValuePair<KeyValuePair<GameCurrency, CoinsSources>, int> collected in _sessionCollectibles)
        {
            if (collected.Key.Key == currencyType)
            {
                total += collected.Value;
            }
        }
        return total;
    }

    public void SetPlayerHealthAtTheEndOfMission(float healthPercentage)
    {
        _playerHealthAtTheEndOfMission = healthPercentage;
    }

    public float GetPlayerHealthPercentage()
    {
        return _playerHealthAtTheEndOfMission;
    }

    /// <summary>The player's lowest health this session, in percent.</summary>
    public float getLowestHealthPercentage()
    {
        return _sessionLowestHealthPercentage;
    }

    public void recordPlayerHealthPercentage(float percentage)
    {
        _sessionLowestHealthPercentage = Mathf.Min(_sessionLowestHealthPercentage, percentage);
    }

    /// <summary>How many times the player tapped the attack button this session.</summary>
    public string getAttackButtonUse()
    {
        return _sessionAttackButtonUse.ToString();
    }

    public void recordAttackButtonUse()
    {
        _sessionAttackButtonUse++;
    }

    /// <summary>True while the player has not fired its gun this session.</summary>
    public bool isWithoutShootingFromGun()
    {
        return !_sessionShotFromGun;
    }

    public void recordShotFromGun()
    {
        _sessionShotFromGun = true;
    }

    public string getSessionGoblinStatus()
    {
        // No goblin appears in this version of the game, so no session has a goblin status.
        return "n/a";
    }

    #endregion

    #region Campaign progress

    private int _lastMissionNumberPlayedThisSession = -1;

    /// <summary>
    /// The campaign mission last played since the game started; -1 before any.
    /// </summary>
    public int LastMissionNumberPlayedThisSession
    {
        get { return _lastMissionNumberPlayedThisSession; }
        set { _lastMissionNumberPlayedThisSession = value; }
    }

    /// <summary>
    /// Whether the mission last played was completed, for the first time.
    /// </summary>
    public bool CompletedCurrentLevelFirstTime { get; set; }

    public GalaxyCampaign getCampaign()
    {
        return campaign;
    }

    public int getStarsCount()
    {
        return _data.obtainedMissionStars.Count;
    }

    public int getHighestCompletedLevel()
    {
        return _data.highestCompletedLevel;
    }

    public void setLevelAsCompleted(int level)
    {
        CompletedCurrentLevelFirstTime = level > _data.highestCompletedLevel;
        if (level > _data.highestCompletedLevel)
        {
            _data.highestCompletedLevel = level;
        }
    }

    public void setOptionalObjectiveOnMissionAsCompleted(int level, int optionalObjectiveIndex)
    {
        if (!_data.completedOptionalObjectives.Exists(x => x.key == level && x.value == optionalObjectiveIndex))
        {
            PlayerData.IntEntry entry = new PlayerData.IntEntry();
            entry.key = level;
            entry.value = optionalObjectiveIndex;
            _data.completedOptionalObjectives.Add(entry);
        }
    }

    /// <summary>
    /// Stars are kept by level and star condition index; the player's stars count them all.
    /// </summary>
    public bool isMissionStarObtained(int level, int starIndex)
    {
        return _data.obtainedMissionStars.Exists(x => x.key == level && x.value == starIndex);
    }

    /// <summary>
    /// After a successful mission: records the stars whose conditions were met and saves the
    /// progress.
    /// </summary>
    public void levelCompleted()
    {
        Mission mission = GetCurrentMission();
        for (int i = 0; mission != null && i < mission.starConditionsList.Count; i++)
        {
            StarCondition starCondition = mission.starConditionsList[i];
            if (starCondition != null) starCondition.setStarConditionValue();
            if (starCondition != null && starCondition.starConditionScript.getIsSuccess() && !isMissionStarObtained(_sessionLevel, i))
            {
                PlayerData.IntEntry entry = new PlayerData.IntEntry();
                entry.key = _sessionLevel;
                entry.value = i;
                _data.obtainedMissionStars.Add(entry);
            }
        }
        savePlayerData();
    }

    /// <summary>
    /// Starts the campaign's first mission (after the intro): a mission session of level 0 in the
    /// "Game" scene.
    /// </summary>
    public void startFirstLevel()
    {
        _sessionType = SessionType.MISSION;
        _sessionLiveEvent = null;
        _sessionGhosts = new List<SessionPlayerGhostData>();
        _sessionFailureCount = 0;
        _sessionLevel = 0;
        _sessionMission = null;
        TransitionManager.Instance.transitionTo("Game");
    }

    public bool tutorialFirstGameplayCompleted
    {
        get { return _data.tutorialFirstGameplayCompleted; }
        set { _data.tutorialFirstGameplayCompleted = value; }
    }

    public bool tutorialSecondGameplayCompleted
    {
        get { return _data.tutorialSecondGameplayCompleted; }
        set { _data.tutorialSecondGameplayCompleted = value; }
    }

    public bool tutorialAbilityUpgradeCompleted
    {
        get { return _data.tutorialAbilityUpgradeCompleted; }
        set { _data.tutorialAbilityUpgradeCompleted = value; }
    }

    public bool tutorialGearUpgradeCompleted
    {
        get { return _data.tutorialGearUpgradeCompleted; }
        set { _data.tutorialGearUpgradeCompleted = value; }
    }

    public bool tutorialDailyRewardsCompleted
    {
        get { return _data.tutorialDailyRewardsCompleted; }
        set { _data.tutorialDailyRewardsCompleted = value; }
    }

    #endregion

    #region Cheating

    /// <summary>
    /// Flags (or clears) the player as one an anti-cheat detector caught; the flag is saved with
    /// the record at once.
    /// </summary>
    public void SetInfoAboutIsCheatingPlayer(bool isCheating)
    {
        _data.isCheatingPlayer = isCheating;
        savePlayerData();
    }

    #endregion

    #region Achievements

    public bool AchievementExplorerUnlocked
    {
        get { return _data.achievementExplorerUnlocked; }
        set { _data.achievementExplorerUnlocked = value; }
    }

    public bool AchievementPragmaticUnlocked
    {
        get { return _data.achievementPragmaticUnlocked; }
        set { _data.achievementPragmaticUnlocked = value; }
    }

    public bool JunglePlanetFinished
    {
        get { return _data.junglePlanetFinished; }
        set { _data.junglePlanetFinished = value; }
    }

    public bool DesertPlanetFinished
    {
        get { return _data.desertPlanetFinished; }
        set { _data.desertPlanetFinished = value; }
    }

    public bool ArcticPlanetFinished
    {
        get { return _data.arcticPlanetFinished; }
        set { _data.arcticPlanetFinished = value; }
    }

    public bool AllTypeOfPlanetFinished()
    {
        return _data.junglePlanetFinished && _data.desertPlanetFinished && _data.arcticPlanetFinished;
    }

    public bool WEAPON_PLAYER_DEFAULT_Unlocked
    {
        get { return _data.weaponDefaultUnlocked; }
        set { _data.weaponDefaultUnlocked = value; }
    }

    public bool WEAPON_PLAYER_FLAMER_Unlocked
    {
        get { return _data.weaponFlamerUnlocked; }
        set { _data.weaponFlamerUnlocked = value; }
    }

    public bool WEAPON_PLAYER_SHOTGUN_Unlocked
    {
        get { return _data.weaponShotgunUnlocked; }
        set { _data.weaponShotgunUnlocked = value; }
    }

    public bool WEAPON_PLAYER_LASER_GUN_Unlocked
    {
        get { return _data.weaponLaserGunUnlocked; }
        set { _data.weaponLaserGunUnlocked = value; }
    }

    public bool WEAPON_PLAYER_TESLA_GUN_Unlocked
    {
        get { return _data.weaponTeslaGunUnlocked; }
        set { _data.weaponTeslaGunUnlocked = value; }
    }

    public bool WEAPON_PLAYER_HAND_CANNON_Unlocked
    {
        get { return _data.weaponHandCannonUnlocked; }
        set { _data.weaponHandCannonUnlocked = value; }
    }

    public bool WEAPON_PLAYER_MACHINE_GUN_Unlocked
    {
        get { return _data.weaponMachineGunUnlocked; }
        set { _data.weaponMachineGunUnlocked = value; }
    }

    public bool WEAPON_PLAYER_PLASMA_EMITTER_Unlocked
    {
        get { return _data.weaponPlasmaEmitterUnlocked; }
        set { _data.weaponPlasmaEmitterUnlocked = value; }
    }

    public bool WEAPON_PLAYER_RAY_GUN_Unlocked
    {
        get { return _data.weaponRayGunUnlocked; }
        set { _data.weaponRayGunUnlocked = value; }
    }

    public bool WEAPON_PLAYER_PULSE_CARBINE_Unlocked
    {
        get { return _data.weaponPulseCarbineUnlocked; }
        set { _data.weaponPulseCarbineUnlocked = value; }
    }

    public bool WEAPON_PLAYER_ENERGY_SHOTGUN_Unlocked
    {
        get { return _data.weaponEnergyShotgunUnlocked; }
        set { _data.weaponEnergyShotgunUnlocked = value; }
    }

    public bool AllTypeOfWeaponsUnlocked()
    {
        return _data.weaponDefaultUnlocked && _data.weaponFlamerUnlocked && _data.weaponShotgunUnlocked
            && _data.weaponLaserGunUnlocked && _data.weaponTeslaGunUnlocked && _data.weaponHandCannonUnlocked
            && _data.weaponMachineGunUnlocked && _data.weaponPlasmaEmitterUnlocked && _data.weaponRayGunUnlocked
            && _data.weaponPulseCarbineUnlocked && _data.weaponEnergyShotgunUnlocked;
    }

    #endregion

    #region Live events

    public long getLiveEventEndTimestamp()
    {
        return _data.liveEventEndTimestamp;
    }

    public void setLiveEventEndTimestamp(long timestamp)
    {
        _data.liveEventEndTimestamp = timestamp;
    }

    public long getLiveEventNotificationTimestamp()
    {
        return _data.liveEventNotificationTimestamp;
    }

    public void setLiveEventNotificationTimestamp(long timestamp)
    {
        _data.liveEventNotificationTimestamp = timestamp;
    }

    public int GetLiveEventsOfferCounter()
    {
        return _data.liveEventsOfferCounter;
    }

    public void SetLiveEventsOfferCounter(int counter)
    {
        _data.liveEventsOfferCounter = counter;
    }

    public int getLiveEventPlayedCount()
    {
        return _data.liveEventPlayedCount;
    }

    public void increaseLiveEventPlayedCount()
    {
        _data.liveEventPlayedCount++;
    }

    public void resetLiveEventPlayedCount()
    {
        _data.liveEventPlayedCount = 0;
    }

    /// <summary>
    /// The best result stored for an event (waves, score or rewards gained); 0 before any.
    /// </summary>
    public int getLiveEventProgress(int tournamentId)
    {
        PlayerData.IntEntry entry = _data.liveEventsProgress.Find(x => x.key == tournamentId);
        return entry != null ? entry.value : 0;
    }

    public void setLiveEventProgress(int tournamentId, int progress)
    {
        PlayerData.IntEntry entry = _data.liveEventsProgress.Find(x => x.key == tournamentId);
        if (entry == null)
        {
            entry = new PlayerData.IntEntry();
            entry.key = tournamentId;
            _data.liveEventsProgress.Add(entry);
        }
        entry.value = progress;
    }

    public bool isLiveEventFinished(int tournamentId)
    {
        return _data.finishedLiveEvents.Contains(tournamentId);
    }

    public void setLiveEventFinished(int tournamentId)
    {
        if (!_data.finishedLiveEvents.Contains(tournamentId))
        {
            _data.finishedLiveEvents.Add(tournamentId);
        }
    }

    public bool isCurrentlyPlayedLiveEventFinished()
    {
        return isLiveEventSession() && isLiveEventFinished(_sessionLiveEvent.tournamentId);
    }

    public int GetLiveEventFinishedCount()
    {
        return _data.finishedLiveEvents.Count;
    }

    /// <summary>
    /// Clears the progress and the finished marks of the event group that ended.
    /// </summary>
    public void clearLiveEventsProgress()
    {
        _data.liveEventsProgress.Clear();
        _data.finishedLiveEvents.Clear();
    }

    /// <summary>
    /// The best time (or score) stored for an event; negative (-1) while none is recorded.
    /// </summary>
    public float getLiveEventBestTime(int eventid)
    {
        PlayerData.FloatEntry entry = _data.liveEventBestTimes.Find(x => x.key == eventid);
        return entry != null ? entry.value : -1f;
    }

    public void setLiveEventBestTime(float time, int eventid)
    {
        PlayerData.FloatEntry entry = _data.liveEventBestTimes.Find(x => x.key == eventid);
        if (entry == null)
        {
            entry = new PlayerData.FloatEntry();
            entry.key = eventid;
            _data.liveEventBestTimes.Add(entry);
        }
        entry.value = time;
    }

    public void clearLiveEventBestTimes()
    {
        _data.liveEventBestTimes.Clear();
    }

    private static string getTournamentLeagueKey(string eventType, int eventLevel)
    {
        return eventType + "_" + eventLevel;
    }

    /// <summary>
    /// The player's league (0 = lowest) in an event type's level.
    /// </summary>
    public int getTournamentLeagueIndex(string eventType, int eventLevel)
    {
        string key = getTournamentLeagueKey(eventType, eventLevel);
        PlayerData.StringIntEntry entry = _data.tournamentLeagueIndexes.Find(x => x.key == key);
        return entry != null ? entry.value : 0;
    }

    public void setTournamentLeagueIndex(string eventType, int eventLevel, int leagueIndex)
    {
        string key = getTournamentLeagueKey(eventType, eventLevel);
        PlayerData.StringIntEntry entry = _data.tournamentLeagueIndexes.Find(x => x.key == key);
        if (entry == null)
        {
            entry = new PlayerData.StringIntEntry();
            entry.key = key;
            _data.tournamentLeagueIndexes.Add(entry);
        }
        entry.value = leagueIndex;
    }

    /// <summary>
    /// Results of the tournaments played, one per event level (playerPosition -1: none).
    /// </summary>
    public List<PlayerData.LastTournamentResult> getLastLiveEventTournamentsResults()
    {
        return _data.lastLiveEventTournamentsResults;
    }

    public void setLastLiveEventTournamentResult(int tournamentId, int eventLevel, int playerPosition, int playerScore)
    {
        while (_data.lastLiveEventTournamentsResults.Count <= eventLevel)
        {
            _data.lastLiveEventTournamentsResults.Add(new PlayerData.LastTournamentResult());
        }
        PlayerData.LastTournamentResult result = _data.lastLiveEventTournamentsResults[eventLevel];
        result.tournamentId = tournamentId;
        result.playerPosition = playerPosition;
        result.playerScore = playerScore;
        result.swimAccountId = _data.lastValidSWIMAccountID;
    }

    public void clearLastLiveEventTournamentsResults()
    {
        _data.lastLiveEventTournamentsResults.Clear();
    }

    public long getLastTournamentEndTimestamp()
    {
        return _data.lastTournamentEndTimestamp;
    }

    public void setLastTournamentEndTimestamp(long timestamp)
    {
        _data.lastTournamentEndTimestamp = timestamp;
    }

    public float GetLastValidSWIMAccountID()
    {
        return _data.lastValidSWIMAccountID;
    }

    public void AddTournamentEndMessage(SWIMManager.TournamentEndMessage tournamentResult)
    {
        _data.tournamentEndMessages.Add(tournamentResult);
    }

    public List<SWIMManager.TournamentEndMessage> GetTournamentEndMessages()
    {
        return _data.tournamentEndMessages;
    }

    public void RemoveTournamentMessages(int tid)
    {
        _data.tournamentEndMessages.RemoveAll(x => x.tid == tid);
    }

    /// <summary>
    /// False only while the results of a finished tournament the player played are awaited: its end is
    /// recorded (lastTournamentEndTimestamp > 0) and no tournament end message has come yet.
    /// </summary>
    public bool hasNewTournamentMessageArrived()
    {
        return _data.lastTournamentEndTimestamp <= 0 || _data.tournamentEndMessages.Count > 0;
    }

    public int getTournament1stPlaceCount()
    {
        return _data.tournament1stPlaceCount;
    }

    public void increaseTournament1stPlaceCount()
    {
        _data.tournament1stPlaceCount++;
    }

    /// <summary>
    /// The layout saved for a leaderboard; its maps are null when none was saved.
    /// </summary>
    public LeaderboardLayout loadLeaderboardLayout(int leaderboardId)
    {
        LeaderboardLayout layout = new LeaderboardLayout();
        PlayerData.LeaderboardLayoutEntry entry = _data.leaderboardLayouts.Find(x => x.leaderboardId == leaderboardId);
        if (entry == null)
        {
            layout.playersPositions = null;
            layout.playersStatus = null;
            return layout;
        }
        for (int i = 0; i < entry.accountIds.Count; i++)
        {
            layout.playersPositions[entry.accountIds[i]] = entry.positions[i];
            layout.playersStatus[entry.accountIds[i]] = entry.statuses[i];
        }
        return layout;
    }

    public void saveLeaderboardLayout(int leaderboardId, LeaderboardLayout layout)
    {
        _data.leaderboardLayouts.RemoveAll(x => x.leaderboardId == leaderboardId);
        PlayerData.LeaderboardLayoutEntry entry = new PlayerData.LeaderboardLayoutEntry();
        entry.leaderboardId = leaderboardId;
        foreach (KeyValuePair<uint, int> position in layout.playersPositions)
        {
            LeaderboardStatus status;
            layout.playersStatus.TryGetValue(position.Key, out status);
            entry.accountIds.Add(position.Key);
            entry.positions.Add(position.Value);
            entry.statuses.Add(status);
        }
        _data.leaderboardLayouts.Add(entry);
    }

    public void clearLeaderboardsLayouts()
    {
        _data.leaderboardLayouts.Clear();
    }

    #endregion

    #region Shop offers

    public long CustomOfferTimestamp
    {
        get { return _data.customOfferTimestamp; }
        set { _data.customOfferTimestamp = value; }
    }

    public int DisplayedCustomOfferIndex
    {
        get { return _data.displayedCustomOfferIndex; }
        set { _data.displayedCustomOfferIndex = value; }
    }

    public long SpecialOfferTimestamp
    {
        get { return _data.specialOfferTimestamp; }
        set { _data.specialOfferTimestamp = value; }
    }

    public string SpecialOfferIdSuffix
    {
        get { return _data.specialOfferIdSuffix; }
        set { _data.specialOfferIdSuffix = value; }
    }

    public string SpecialOfferName
    {
        get { return _data.specialOfferName; }
        set { _data.specialOfferName = value; }
    }

    public List<string> SpecialOfferItems
    {
        get { return _data.specialOfferItems; }
        set { _data.specialOfferItems = value; }
    }

    public string SavedCardsBundleOfferIdSuffix
    {
        get { return _data.savedCardsBundleOfferIdSuffix; }
        set { _data.savedCardsBundleOfferIdSuffix = value; }
    }

    public string SavedCardsBundleOfferName
    {
        get { return _data.savedCardsBundleOfferName; }
        set { _data.savedCardsBundleOfferName = value; }
    }

    public List<string> SavedCardsBundleOfferCards
    {
        get { return _data.savedCardsBundleOfferCards; }
        set { _data.savedCardsBundleOfferCards = value; }
    }

    public string LastDisplayedCardsBundleOffer
    {
        get { return _data.lastDisplayedCardsBundleOffer; }
        set { _data.lastDisplayedCardsBundleOffer = value; }
    }

    /// <summary>
    /// Remembers the special offer shown, so it reappears until bought.
    /// </summary>
    public void SaveDisplayedSpecialOffer(int averagePurchaseCostCents, int offerIndex)
    {
        _data.displayedSpecialOfferCostCents = averagePurchaseCostCents;
        _data.displayedSpecialOfferIndex = offerIndex;
    }

    public void AddSeenSpecialOfferId(string offerId)
    {
        if (!_data.seenSpecialOfferIds.Contains(offerId))
        {
            _data.seenSpecialOfferIds.Add(offerId);
        }
    }

    // The id lists are handed out as copies: callers merge them (AddRange) for their checks.
    public List<string> GetSeenSpecialOfferIds()
    {
        return new List<string>(_data.seenSpecialOfferIds);
    }

    public void AddSeenOfferPopup(string offerIdSuffix)
    {
        if (!_data.seenOfferPopups.Contains(offerIdSuffix))
        {
            _data.seenOfferPopups.Add(offerIdSuffix);
        }
    }

    /// <summary>The name of the offer being bought, kept from the buy button until the purchase's verification.</summary>
    public string CurrentOfferName { get; set; }

    /// <summary>The items of the offer being bought.</summary>
    public List<ShopItem> CurrentOfferItems { get; set; }

    public List<string> GetVerifiedPurchasesIds()
    {
        return new List<string>(_data.verifiedPurchasesIds);
    }

    public List<string> GetRestoredPurchasesIds()
    {
        return new List<string>(_data.restoredPurchasesIds);
    }

    /// <summary>
    /// Records a verified store purchase: its product suffix joins the verified purchases (so offers
    /// of it are not shown again) and its dollar price the purchase costs the average is taken of.
    /// </summary>
    public void AddVerifiedPurchase(string productIdSuffix, float productDollarPrice)
    {
        _data.verifiedPurchasesIds.Add(productIdSuffix);
        _data.verifiedPurchasesDollarPrices.Add(productDollarPrice);
    }

    /// <summary>The dollar prices of the verified purchases, in the order they were made.</summary>
    public List<float> GetVerifiedPurchasesDollarPrices()
    {
        return new List<float>(_data.verifiedPurchasesDollarPrices);
    }

    public void increaseTotalNumberOfPurchasedIAPS()
    {
        _data.totalNumberOfPurchasedIAPS++;
    }

    public int getTotalNumberOfPurchasedIAPS()
    {
        return _data.totalNumberOfPurchasedIAPS;
    }

    public float getTotalUSDSpent()
    {
        return _data.totalUSDSpent;
    }

    public void setTotalUSDSpent(float uSDSpent)
    {
        _data.totalUSDSpent = uSDSpent;
    }

    public void setLastIAPTimestamp(long lastIAPTimestamp)
    {
        _data.lastIAPTimestamp = lastIAPTimestamp;
    }

    /// <summary>Whether the items of this store transaction were already granted.</summary>
    public bool IsPurchaseTransactionConsumed(string transactionId)
    {
        return _data.consumedTransactionIds.Contains(transactionId);
    }

    public void AddConsumedPurchaseTransaction(string transactionId)
    {
        _data.consumedTransactionIds.Add(transactionId);
    }

    /// <summary>
    /// Marks an achievement whose offer the shop may now show.
    /// </summary>
    public void RegisterAchievementForOffer(string achievementId)
    {
        if (!_data.achievementsForOffer.Contains(achievementId))
        {
            _data.achievementsForOffer.Add(achievementId);
        }
        // The shop shows one achievement offer at a time, for its duration from now (the shop's
        // tile drops an offer already seen: bought or expired).
        if (string.IsNullOrEmpty(_data.currentlyDisplayedAchievementOffer))
        {
            _data.currentlyDisplayedAchievementOffer = achievementId;
            _data.achievementOfferTimestamp = Utils.getSystemTimestamp();
        }
    }

    /// <summary>The achievement offer the shop's tile shows; empty when none.</summary>
    public string CurrentlyDisplayedAchievementOffer
    {
        get { return _data.currentlyDisplayedAchievementOffer; }
        set { _data.currentlyDisplayedAchievementOffer = value; }
    }

    /// <summary>When the shown achievement offer started (0: none running).</summary>
    public long AchievementOfferTimestamp
    {
        get { return _data.achievementOfferTimestamp; }
        set { _data.achievementOfferTimestamp = value; }
    }

    public bool SawWelcomeOfferPopup1
    {
        get { return _data.sawWelcomeOfferPopup1; }
        set { _data.sawWelcomeOfferPopup1 = value; }
    }

    public bool SawWelcomeOfferPopup3
    {
        get { return _data.sawWelcomeOfferPopup3; }
        set { _data.sawWelcomeOfferPopup3 = value; }
    }

    #endregion

    public DifficultyManager GetDifficultyManager()
    {
        return GetComponent<DifficultyManager>();
    }

    #region Objectives

    /// <summary>A skill's value for the local player, from the player's skills.</summary>
    public float getSkillValue(string id, int levelOffset, SkillUpgradeType upgradeType)
    {
        return LevelController.Instance.player.GetComponent<PlayerSkillsData>().getSkillValue(id, levelOffset, upgradeType);
    }

    public float getSkillValue(string id)
    {
        return LevelController.Instance.player.GetComponent<PlayerSkillsData>().getSkillValue(id);
    }

    public bool isCrystalsCollected(int level, int crystalsId)
    {
        return _data.collectedCrystals.Exists(x => x.key == level && x.value == crystalsId);
    }

    public void setCrystalsCollected(int level, int crystalsId)
    {
        if (!isCrystalsCollected(level, crystalsId))
        {
            PlayerData.IntEntry entry = new PlayerData.IntEntry();
            entry.key = level;
            entry.value = crystalsId;
            _data.collectedCrystals.Add(entry);
        }
    }

    public void addCrystals(int amount, string source)
    {
        _data.crystals += amount;
    }

    #endregion
    #region Base

    // The in-mission bonuses of the base's buildings, worked out again by BaseController on every
    // load and save of the base.
    [HideInInspector]
    public float playerXPBoost;
    [HideInInspector]
    public float playerHPBoost;
    [HideInInspector]
    public int playerArmourTier = 1;
    [HideInInspector]
    public float robotDamageBoost;
    [HideInInspector]
    public float robotHPBoost;
    [HideInInspector]
    public int robotTier = 1;
    [HideInInspector]
    public float CoinsDropRateBoost;

    /// <summary>Raised when the player's level changes.</summary>
    public event Action PlayerLevelChanged;

    // Open windows, the scene's root window first.
    private List<GameObject> _windowStack = new List<GameObject>();

    public BaseBuilderData GetBaseBuilderData()
    {
        return _data.baseBuilderData;
    }

    public int getCrystals()
    {
        return _data.crystals;
    }

    /// <summary>
    /// Callers check getCrystals first; spending more than the player has is refused.
    /// </summary>
    public void spendCrystals(int amount)
    {
        if (amount < 0 || amount > _data.crystals)
        {
            throw new InvalidOperationException("Cannot spend " + amount + " crystals with " + _data.crystals + ".");
        }
        _data.crystals -= amount;
    }

    public void resetCrystals()
    {
        _data.crystals = 0;
    }

    public bool SawBaseBuildingUpgradeOffer1
    {
        get { return _data.sawBaseBuildingUpgradeOffer1; }
        set { _data.sawBaseBuildingUpgradeOffer1 = value; }
    }

    /// <summary>Set by the menu's crate hint: the base opens crafting when entered.</summary>
    public bool ShowCraftingMenuOnBaseEnter
    {
        get { return _data.showCraftingMenuOnBaseEnter; }
        set { _data.showCraftingMenuOnBaseEnter = value; }
    }

    public bool getBaseUnlockedNotificationSeen()
    {
        return _data.baseUnlockedNotificationSeen;
    }

    public void setBaseUnlockedNotificationSeen(bool seen)
    {
        _data.baseUnlockedNotificationSeen = seen;
    }

    /// <summary>
    /// The game's own tutorial: both tutorial missions played.
    /// </summary>
    public bool isTutorialCompleted()
    {
        return _data.tutorialFirstGameplayCompleted && _data.tutorialSecondGameplayCompleted;
    }

    public void exitToMenu()
    {
        TransitionManager.Instance.transitionTo("MainMenu");
    }

    /// <summary>
    /// A mission session of the given level whose mission the scene gives (the base's defence).
    /// </summary>
    public void setSessionDataForLevel(int level, Mission mission)
    {
        _sessionType = SessionType.MISSION;
        _sessionLiveEvent = null;
        _sessionGhosts = new List<SessionPlayerGhostData>();
        _sessionFailureCount = 0;
        _sessionLevel = level;
        _sessionMission = mission;
    }

    /// <summary>
    /// The scene's main window: the stack of open windows starts again from it.
    /// </summary>
    public void setRootWindowOnStack(GameObject window)
    {
        _windowStack.Clear();
        _windowStack.Add(window);
    }

    public void pushWindowOnStack(GameObject window)
    {
        _windowStack.Add(window);
    }

    /// <summary>
    /// Takes the last opened window off the stack; the root window stays.
    /// </summary>
    public void popLastWindowFromStack()
    {
        if (_windowStack.Count > 1)
        {
            _windowStack.RemoveAt(_windowStack.Count - 1);
        }
    }

    /// <summary>Coins dropped by enemies and picked up in this session.</summary>
    public int getSessionEnemyCoins()
    {
        int coins;
        _sessionCollectibles.TryGetValue(new KeyValuePair<GameCurrency, CoinsSources>(GameCurrency.COINS, CoinsSources.SOURCE_ENEMY), out coins);
        return coins;
    }

    /// <summary>
    /// The XP the session's enemies gave. No enemy of the game gives XP: the session counts the
    /// kills and the coins enemies drop (getSessionEnemyCoins), and no XP, so there is none.
    /// </summary>
    public int getSessionEnemyXp()
    {
        return 0;
    }

    /// <summary>The XP the player has gathered towards the next level.</summary>
    public int getPlayerXp()
    {
        return _data.playerXp;
    }

    /// <summary>
    /// Adds XP to the saved level: each level the XP covers is reached, and PlayerLevelChanged is
    /// raised when the level rises. The caller saves.
    /// </summary>
    public void addXp(int xp)
    {
        int level = _data.playerLevel;
        _data.playerXp = addXpToLevel(_data.playerXp + xp, ref level);
        if (level != _data.playerLevel)
        {
            _data.playerLevel = level;
            if (PlayerLevelChanged != null)
            {
                PlayerLevelChanged();
            }
        }
    }

    /// <summary>The XP that rising from level - 1 to level takes.</summary>
    public int GetExperienceToLevel(int level)
    {
        if (_experienceConfig == null)
        {
            _experienceConfig = Resources.Load<PlayerExperienceConfig>("Config/PlayerExperience");
        }
        List<int> table = _experienceConfig.ExperienceToLevel;
        return table[Mathf.Clamp(level - 2, 0, table.Count - 1)];
    }

    // The ...AfterAdd queries: a player of this level with xpRest XP towards the next gains xp.
    public int getPlayerLevelAfterAdd(int xp, int level, int xpRest)
    {
        addXpToLevel(xpRest + xp, ref level);
        return level;
    }

    public int getPlayerRestXPAfterAdd(int xp, int level, int xpRest)
    {
        return addXpToLevel(xpRest + xp, ref level);
    }

    /// <summary>How far towards the next level the player gets, from 0 to 1.</summary>
    public float getPlayerLevelProgressAfterAdd(int xp, int level, int xpRest)
    {
        int rest = addXpToLevel(xpRest + xp, ref level);
        return (float)rest / GetExperienceToLevel(level + 1);
    }

    /// <summary>
    /// Raises level for each next level that xp covers; returns the XP left over towards the next.
    /// </summary>
    private int addXpToLevel(int xp, ref int level)
    {
        while (xp >= GetExperienceToLevel(level + 1))
        {
            xp -= GetExperienceToLevel(level + 1);
            level++;
        }
        return xp;
    }

    #endregion

    #region Daily rewards

    // Set as the scene would: the daily rewards and their calendars, and the daily task calendars.
    public DailyRewards dailyRewardsDatabase;
    public DailyTasks dailyTasksDatabase;

    /// <summary>Raised after a day of the daily list is collected.</summary>
    public event Action DailyRewarCollected;

    /// <summary>Raised after a day of the event calendar is collected.</summary>
    public event Action DailyCalendarRewarCollected;

    /// <summary>
    /// The last collected day of the daily list; -1 before the first and after the list's last
    /// day, when the list starts again.
    /// </summary>
    public int GetLastDailyReward()
    {
        return _data.lastDailyReward;
    }

    /// <summary>When the last day was collected, in system time.</summary>
    public long GetLastDailyRewardTimestap()
    {
        return _data.lastDailyRewardTimestamp;
    }

    /// <summary>System time minus player time when the last day was collected.</summary>
    public long GetPlayerTimeDiff()
    {
        return _data.playerTimeDiff;
    }

    /// <summary>How many times the whole daily list was collected.</summary>
    public int GetLastDailyRewardEndedTimes()
    {
        return _data.lastDailyRewardEndedTimes;
    }

    /// <summary>Days collected in a row toward the daily bonus chest.</summary>
    public int GetDailyChestCount()
    {
        return _data.dailyChestCount;
    }

    public void ResetDailyChest()
    {
        _data.dailyChestCount = 0;
    }

    /// <summary>
    /// Records the next day of the daily list as collected now and saves: the chest series goes on
    /// if the last collect was the day before (else starts again), and after the list's last day
    /// the list starts again and counts as completed once more.
    /// </summary>
    public void CollectDailyReward()
    {
        DailyRewardChest.ValidateChestSeries();
        _data.dailyChestCount++;
        _data.lastDailyReward++;
        _data.lastDailyRewardTimestamp = Utils.getSystemTimestamp();
        _data.playerTimeDiff = Utils.getSystemTimestamp() - Utils.getPlayerTimestamp();
        if (_data.lastDailyReward >= dailyRewardsDatabase.dailyRewardsList.Count - 1)
        {
            _data.lastDailyReward = -1;
            _data.lastDailyRewardEndedTimes++;
        }
        savePlayerData();
        if (DailyRewarCollected != null)
        {
            DailyRewarCollected();
        }
    }

    /// <summary>
    /// After the daily list was loaded again: a last collected day at or past the list's (now
    /// shorter) end starts the list again.
    /// </summary>
    public void ValidateDailyRewards()
    {
        if (_data.lastDailyReward >= dailyRewardsDatabase.dailyRewardsList.Count - 1)
        {
            _data.lastDailyReward = -1;
        }
    }

    public bool IsCalendarCollected(string day)
    {
        return _data.collectedCalendarDays.Contains(day);
    }

    /// <summary>Collected days of the current calendar.</summary>
    public int GetCalendarCollectedCount()
    {
        return _data.collectedCalendarDays.Count;
    }

    public void CollectCalendarDailyReward(int day)
    {
        if (!_data.collectedCalendarDays.Contains(day.ToString()))
        {
            _data.collectedCalendarDays.Add(day.ToString());
        }
        savePlayerData();
        if (DailyCalendarRewarCollected != null)
        {
            DailyCalendarRewarCollected();
        }
    }

    /// <summary>
    /// The calendar being shown. Collected days are kept by day number, so a calendar other than
    /// the last one starts with none collected.
    /// </summary>
    public void SetLastCollectedCalendar(string calendarName)
    {
        if (_data.lastCollectedCalendar != calendarName)
        {
            _data.lastCollectedCalendar = calendarName;
            _data.collectedCalendarDays.Clear();
            savePlayerData();
        }
    }

    /// <summary>The calendar whose announcement popup the player closed last.</summary>
    public void setLastSawCalendarPopup(string calendarName)
    {
        _data.lastSawCalendarPopup = calendarName;
    }

    public string getLastSawCalendarPopup()
    {
        return _data.lastSawCalendarPopup;
    }

    public void AddBoughtSkillId(string id)
    {
        if (!_data.boughtSkillIds.Contains(id))
        {
            _data.boughtSkillIds.Add(id);
        }
    }

    #endregion
}
