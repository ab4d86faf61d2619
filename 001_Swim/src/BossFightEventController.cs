using UnityEngine;

/// <summary>
/// Runs a boss fight live event: brings in the boss that the event's map names (its prefab, its
/// actions and its base health), times the fight, shows the damage dealt to the boss as the
/// event's progress (objective and reward bar: with n rewards, reward i is earned at (i + 1) / n of
/// the boss's health), and ends the run when the boss or the player dies.
/// </summary>
public class BossFightEventController : MonoBehaviour
{
    /// <summary>The event's reward bar on the HUD, set by the scene.</summary>
    public BossFightEventRewardProgressBar rewardProgressBar;

    private static BossFightEventController instance;
    public static BossFightEventController Instance { get { return instance; } }

    private LiveEvent _liveEvent;
    private BossFightEventObjectiveHandler _objectiveHandler;
    private LiveEventTimer _liveEventTimer;
    private HealthHandler _playerHealthHandler;
    private GameObject _boss;
    private HealthHandler _bossHealthHandler;
    private bool _ended;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    void Start()
    {
        _liveEvent = GameData.Instance.getSessionLiveEvent();
        LiveEventLevelConfig levelConfig = GameData.Instance.getEventLevelConfig();
        _objectiveHandler = GetComponent<BossFightEventObjectiveHandler>();
        _liveEventTimer = FindObjectOfType<LiveEventTimer>();
        _playerHealthHandler = LevelController.Instance.player.GetComponent<HealthHandler>();

        // The boss stands where this controller stands, with the actions of the map's boss config.
        _boss = Instantiate(Resources.Load<GameObject>(levelConfig.bossPrefabPath), transform.position, transform.rotation);
        BossBehaviour bossBehaviour = _boss.GetComponent<BossBehaviour>();
        if (bossBehaviour == null)
        {
            bossBehaviour = _boss.AddComponent<BossBehaviour>();
        }
        bossBehaviour.BossFightConfig = Resources.Load<BossFightConfig>(levelConfig.bossConfigPath);
        _bossHealthHandler = _boss.GetComponent<HealthHandler>();
        _bossHealthHandler.healthBase = levelConfig.bossBaseHealth;
        _bossHealthHandler.setMaxHealth(_bossHealthHandler.getInitialHealth());

        initializeRewards(rewardProgressBar);
    }

    void Update()
    {
        if (_ended)
        {
            return;
        }

        _liveEventTimer.updateTimer();
        float progress = getProgress();
        _objectiveHandler.SetProgress(progress);
        rewardProgressBar.setProgress(progress);

        if (_bossHealthHandler.isDead())
        {
            endEvent(true);
        }
        else if (_playerHealthHandler.isDead())
        {
            endEvent(false);
        }
    }

    /// <summary>The share of the boss's health taken: 0 at the start, 1 when it is dead.</summary>
    private float getProgress()
    {
        return Mathf.Clamp01(1f - _bossHealthHandler.getHealthPercentage());
    }

    // A beaten boss shows the live event's results a second later; a dead player ends the level
    // the way a death ends it, which shows them as a failure.
    private void endEvent(bool bossBeaten)
    {
        _ended = true;
        if (bossBeaten)
        {
            StartCoroutine(LevelController.Instance.liveEventResultsScreen.showDelayedResults(true, 1f));
        }
        else
        {
            LevelController.Instance.endGame(2f);
        }
    }

    /// <summary>A completed debug end beats the boss: its health goes to 0 and the event ends.</summary>
    public void debugEndEvent(bool completed)
    {
        if (completed)
        {
            _bossHealthHandler.setHealth(0);
        }
        endEvent(completed);
    }

    /// <summary>
    /// Fills a reward bar with the event's rewards, each with its rank points, at the progress
    /// the fight has reached.
    /// </summary>
    public void initializeRewards(RewardProgressBar rewardProgressBar)
    {
        rewardProgressBar.clearRewards();
        for (int i = 0; i < _liveEvent.rewards.Count; i++)
        {
            LiveEventReward reward = _liveEvent.rewards[i];
            TokenCurrencyChest chest = reward.chestName == string.Empty ? null : Resources.Load<TokenCurrencyChest>("Config/TokenCurrencyChests/" + reward.chestName);
            rewardProgressBar.addReward(reward.rewardType, reward.amount, chest, _liveEvent.rankPointsRewards[Mathf.Min(i, _liveEvent.rankPointsRewards.Count - 1)]);
        }
        rewardProgressBar.setProgress(getProgress());
    }
}
