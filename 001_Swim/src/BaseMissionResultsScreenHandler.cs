/*
 * Shows the outcome screen after a base attack: either a failure screen, or a victory panel that
 * gives way to a reward screen after two real-time seconds or an earlier displayResults call.
 * displayResults totals XP, coins and crystals, commits them to GameData and saves. Before the XP
 * is committed, it snapshots the player's level and XP so the bars can replay the gain. Delayed
 * coroutines raise visual targets, and Update eases counters toward them each frame in unscaled
 * time, redrawing level progress and fading the victory panel. continuePressed hides the screen
 * and hands control back to the player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class BaseMissionResultsScreenHandler : MonoBehaviour
{
    public Canvas parentCanvas;
    public GameObject successScreen; //Win Screen

    public GameObject victoryPanel; //Win animation Panel

    public BaseBuildingFailureScreenHandler BaseAttackFailureScreen; //Lose Screen

    public Text VictoryText;
    public Text VictoryTextOutline;
    public Image levelFillImage;
    public Image progressIndicator;
    public Text playerXpText;
    public Text currentLevelText;
    public Text nextLevelText;
    public Text ResourcesAmountText;
    public Text CoinsAmountText;

    public List<GameObject> ObjectsToHide;   

    private Coroutine _autoContinueRoutine;
    private CanvasGroup _victoryGroup;
    private ParticleSystem _victoryParticles;
    private AudioSource _expLoopSound;

    /// <summary>
    /// Both Show methods set this, so Start, which may only run once the object is first activated,
    /// does not deactivate a screen that is already being shown.
    /// </summary>
    private bool _isShown;

    private Hashtable _tweenColorArgs;

    private int totalDisplayedCoins = 0, totalDisplayedCrystals = 0;

    private BaseController BaseController;

    BaseAttackReward Reward;

    private int prevLevel = 0;
    private int prevXpRest = 0;

    private int _totalXp = 0;
    private int _totalCoins = 0;
    private int _totalCrystals = 0;

    private int _baseXp;

    private int _visualLevel;
    /// <summary>
    /// Each visual counter chases its target in Update; the targets are raised only by the delayed
    /// coroutines below.
    /// </summary>
    private float _visualXpCounter;
    private float _visualXpTarget;

    private float _visualCoinsCounter;
    private float _visualCoinsTarget;

    private float _visualCrystalsCounter;
    private float _visualCrystalsTarget;




    // Use this for initialization
    void Start()
    {
        _tweenColorArgs = new Hashtable
        {
            {"easeType", iTween.EaseType.easeInCirc},
            
            {"a", 0f},
            {"ignoretimescale", true},
            {"time", 0.4f}
        };
        if (!_isShown) gameObject.SetActive(false);


        // Takes an AudioSource for the first clip of the XP loop sound; it keeps looping until
        // playLoopEnd or continuePressed stops it.
        _expLoopSound = ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_EXP_LOOP)
            .getSource(ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_EXP_LOOP).sounds[0]);
        _expLoopSound.loop = true;

        _victoryGroup = victoryPanel.GetComponent<CanvasGroup>();
        _victoryParticles = victoryPanel.GetComponentInChildren<ParticleSystem>();


        BaseController = GameObject.Find("BaseController").GetComponent<BaseController>();
    }


    public void ShowBaseBuildingFailureScreen()
    {
        Hashtable scaleScreen = new Hashtable
        {
            {"easeType", iTween.EaseType.easeOutBack},
            {"scale", new Vector3(10f, 10f, 10f)},
            {"time", 0.5f},
            {"islocal", true},
            {"movetopath", false}
        };


        GameData.Instance.disableAndroidBackButton();


        _isShown = true;
        gameObject.SetActive(true);


        BaseAttackFailureScreen.showFailureScreen();


        // ScaleFrom jumps to the given 10x scale and tweens back to the current scale, so setting
        // 1 first makes the tween always end at 1.
        BaseAttackFailureScreen.transform.localScale = Vector3.one * 1f;
        iTween.ScaleFrom(BaseAttackFailureScreen.gameObject, scaleScreen);


        successScreen.gameObject.SetActive(false);
        victoryPanel.SetActive(false);



        AudioManager.Instance.playMusic(SoundIds.MUSIC_FAIL_JINGLE);
    }


    public void ShowResults(bool success)
    {

        GameData.Instance.disableAndroidBackButton();

        Hashtable scaleScreen = new Hashtable
        {
            {"easeType", iTween.EaseType.easeOutBack},
            {"scale", new Vector3(10f, 10f, 10f)},
            {"time", 0.5f},
            {"islocal", true},
            {"movetopath", false}
        };


        _isShown = true;
        gameObject.SetActive(true);

        foreach (GameObject go in ObjectsToHide)
            go.SetActive(false);

        // Start may not have run yet if the object was inactive until just above, so the
        // components are fetched here when still missing.
        if(_victoryGroup == null) _victoryGroup = victoryPanel.GetComponent<CanvasGroup>();
        if(_victoryParticles == null) _victoryParticles = victoryPanel.GetComponentInChildren<ParticleSystem>();


        // With success false, the screen is only activated and ObjectsToHide hidden; no panel is
        // shown.
        if (success)
        {
            successScreen.gameObject.SetActive(false);
            victoryPanel.SetActive(true);

            // Update fades both the particle start alpha and the panel alpha toward 0, so both are
            // reset to full opacity for this showing.
            var main = _victoryParticles.main;
            Color colorMin = main.startColor.colorMin;
            Color colorMax = main.startColor.colorMax;
            colorMin.a = 1f;
            colorMax.a = 1f;
            main.startColor = new ParticleSystem.MinMaxGradient {colorMin = colorMin, colorMax = colorMax};

            victoryPanel.GetComponent<CanvasGroup>().alpha = 1f;

            GameData.Instance.setRootWindowOnStack(victoryPanel.gameObject);

            victoryPanel.transform.localScale = Vector3.one*1f;
            iTween.ScaleFrom(victoryPanel, scaleScreen);

            AudioManager.Instance.playMusic(SoundIds.MUSIC_VICTORY_JINGLE);

            // Kept so displayResults can cancel it when it is called before the two seconds pass.
            _autoContinueRoutine = StartCoroutine(delayedShowResults());

            GetComponent<PlayMusic>().enabled = true;
        }
    }



    private IEnumerator delayedShowResults()
    {
        yield return CoroutineUtils.Realtime.WaitFor2000Ms;

        displayResults();
    }



    public void displayResults()
    {
        // Stopping the pending coroutine means a manual call is not followed by a second,
        // automatic one.
        victoryPanel.GetComponent<Button>().enabled = false;
        if (_autoContinueRoutine != null)
        {
            StopCoroutine(_autoContinueRoutine);
            _autoContinueRoutine = null;
        }

        Hashtable scaleScreen = new Hashtable
        {
            {"easeType", iTween.EaseType.easeOutBack},
            {"scale", new Vector3(5.5f, 5.5f, 5.5f)},
            {"time", 0.5f},
            {"islocal", true},
            {"movetopath", false}
        };

        // Animates from 5.5x down to the 1.35x resting scale over 0.5 s.
        successScreen.transform.localScale = new Vector3(1.35f, 1.35f, 1.35f);
        iTween.ScaleFrom(successScreen, scaleScreen);

        Reward = BaseController.GetLiveAttackReward();

        // Targets only ever grow by +=, so all counters and totals are zeroed to stop a repeat
        // showing from adding onto the previous one.
        _visualCoinsCounter = 0;
        _visualCoinsTarget = 0;
        _visualCrystalsCounter = 0;
        _visualCrystalsTarget = 0;
        _visualXpCounter = 0;
        _visualXpTarget = 0;
        _totalXp = 0;
        _totalCoins = 0;
        _totalCrystals = 0;


        gameObject.SetActive(true);

        int enemyXp = GameData.Instance.getSessionEnemyXp();
        int enemyCoins = GameData.Instance.getSessionEnemyCoins();

        // The curve is sampled at the level before this award, and the cast truncates: for
        // example, 57.8 plus enemy XP 12 gives 69.
        var calculatedXpReward = BaseBuildingConfig.Instance.DefenceXpRewardCurve.Evaluate(GameData.Instance.getPlayerLevel());
        
        _totalXp = (int) calculatedXpReward + enemyXp;


        _totalCoins = Reward.SC + enemyCoins;
        _totalCrystals = Reward.Resource;

        ResourcesAmountText.text = _totalCrystals.ToString();
        CoinsAmountText.text = _totalCoins.ToString();

        // This coroutine waits 0.5 s of real time before raising the XP target, so the snapshot
        // and setLevelProgress(0) below run first.
        StartCoroutine(increaseVisualXp(0.5f, _totalXp));

        // The snapshot must precede addXp, because setLevelProgress adds the visual counter onto
        // these pre-award values so the bar replays the gain from the player's starting point.
        _baseXp = prevXpRest = GameData.Instance.getPlayerXp();
        _visualLevel = prevLevel = GameData.Instance.getPlayerLevel();

        setLevelProgress(0);


        GameData.Instance.addXp(_totalXp);

        // Coins are added and animated only when the total is positive; a zero total leaves the
        // visual target at 0. Crystals follow the same rule below.
        if (_totalCoins > 0)
        {
            totalDisplayedCoins = _totalCoins;
            GameData.Instance.addCoins(_totalCoins, "Base", true);
            StartCoroutine(increaseVisualCoins(1f, _totalCoins));
        }

        if (_totalCrystals > 0)
        {
            totalDisplayedCrystals = _totalCrystals;
            GameData.Instance.addCrystals(_totalCrystals, "Base");
            StartCoroutine(increaseVisualCrystals(1f, _totalCrystals));
        }

        // Saves once after the XP and all currency changes, then refreshes BaseController's
        // displays.
        GameData.Instance.savePlayerData();

        BaseController.ResourceAmountTextUpdate();
        BaseController.CoinAmountTextUpdate();

        BaseController.PlayerLevelTextUpdate();

        successScreen.gameObject.SetActive(true);

        GameData.Instance.setRootWindowOnStack(successScreen.gameObject);
    }


    void setToScaleIn(float delay, GameObject item) {
        item.SetActive(false);
        StartCoroutine(scaleInItem(delay, item));
    }

    /// <summary>
    /// After a real-time delay, re-shows the item and tweens it in from 3x scale, zero alpha and 4
    /// units higher over 0.15 s.
    /// </summary>
    IEnumerator scaleInItem(float delay, GameObject item) {
        yield return new WaitForSecondsRealtime(delay);
        item.SetActive(true);
        Hashtable scaleHash = new Hashtable();
        scaleHash.Add("scale", Vector3.one*3);
        scaleHash.Add("time", 0.15f);
        scaleHash.Add("ignoretimescale", true);
        scaleHash.Add("easytype", "spring");
        iTween.ScaleFrom(item, scaleHash);
        iTween.FadeFrom(item, 0, 0.15f);
        iTween.MoveFrom(item, item.transform.position + Vector3.up*4, .15f); // jump
    }

    public void continuePressed()
    {
        // Stops the XP loop sound in case playLoopEnd has not run yet.
        _expLoopSound.Stop();
        _expLoopSound.loop = false;
        GameData.Instance.disableAndroidBackButton();
        gameObject.SetActive(false);


        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerHealthHandler>().enabled = true;


        BaseController.RestoreCurrenciesPanel();
        BaseController.UnFreezePlayer();
    }

    #region XP anims

    void Update()
    {
        // A gap under 1, or a negative one, snaps the counter to its target. Otherwise the counter
        // moves dt×10 of the gap: for example, 0 toward 100 at dt 0.016 gives 16, then 29.44.
        if (_visualXpTarget - _visualXpCounter < 1f)
            _visualXpCounter = _visualXpTarget;
        else
            _visualXpCounter = Mathf.Lerp(_visualXpCounter, _visualXpTarget, Time.unscaledDeltaTime * 10);
        if (_visualCoinsTarget - _visualCoinsCounter < 1f)
            _visualCoinsCounter = _visualCoinsTarget;
        else
            _visualCoinsCounter = Mathf.Lerp(_visualCoinsCounter, _visualCoinsTarget, Time.unscaledDeltaTime * 10);
        if (_visualCrystalsTarget - _visualCrystalsCounter < 1f)
            _visualCrystalsCounter = _visualCrystalsTarget;
        else
            _visualCrystalsCounter = Mathf.Lerp(_visualCrystalsCounter, _visualCrystalsTarget, Time.unscaledDeltaTime * 10);

        // Runs every frame, so the level text, fill and indicator follow the whole-number part of
        // the visual XP.
        setLevelProgress(Mathf.FloorToInt(_visualXpCounter));

        // Once the success screen is up, the panel fades at 2 alpha per second (about 0.5 s from
        // full), and the particle start alpha is kept matched to it.
        if (successScreen.activeInHierarchy && _victoryGroup.alpha > 0)
        {
            _victoryGroup.alpha -= Time.unscaledDeltaTime * 2;
            Color color = _victoryParticles.main.startColor.color;
            color.a = _victoryGroup.alpha;
            var mainParticles = _victoryParticles.main;
            mainParticles.startColor = color;
        }
    }

    void setLevelProgress(int xp)
    {
        // Level, remaining XP and progress are all derived from the pre-award snapshot plus the
        // given XP, not from the stored player data.
        int playerLevel = GameData.Instance.getPlayerLevelAfterAdd(xp, prevLevel, prevXpRest);

        // _visualLevel stays 0 until displayResults sets it, so no level-up effect or sound fires
        // while the victory panel runs this with zero XP.
        if (_visualLevel != playerLevel && _visualLevel != 0)
        {
            _visualLevel = playerLevel;
            setToScaleIn(0, currentLevelText.gameObject);
            setToScaleIn(0, nextLevelText.gameObject);

            AudioManager.Instance.playSound(SoundIds.SOUND_LEVEL_UP);
        }

        playerXpText.text =
            GameData.Instance.getPlayerRestXPAfterAdd(xp, prevLevel, prevXpRest) + " / "
            + GameData.Instance.GetExperienceToLevel(playerLevel + 1);

        currentLevelText.text = "" + playerLevel;
        nextLevelText.text = "" + (playerLevel + 1);

        levelFillImage.fillAmount = GameData.Instance.getPlayerLevelProgressAfterAdd(xp, prevLevel, prevXpRest);

        Rect rect = levelFillImage.GetComponent<RectTransform>().rect;

        // Treats the fill image position as its centre. x is its left edge plus fill × scaled
        // width: for example, width 400, scale 1.5, fill 0.25 and centre 600 give 450. y sits half
        // the bar height plus 0.75 of the indicator height above the centre.
        progressIndicator.transform.position = new Vector3(
                    (rect.width * parentCanvas.scaleFactor * levelFillImage.fillAmount) + 
                    levelFillImage.transform.position.x - ((rect.width * parentCanvas.scaleFactor) / 2),

                    levelFillImage.transform.position.y + ((rect.height / 2) * parentCanvas.scaleFactor) +
                    (progressIndicator.GetComponent<RectTransform>().rect.height *0.75f*parentCanvas.scaleFactor), 0);


    }
    IEnumerator increaseVisualXp(float delay, int amount)
    {
        yield return new WaitForSecondsRealtime(delay);

        _visualXpTarget += amount;



        // Loop length grows with the award: 0.1 s under 10 XP, 0.4 s under 100, otherwise 0.8 s.
        // For example, 45 XP loops for 0.4 s.
        float loopDelay = 0.8f;
        if (amount < 10)
            loopDelay = 0.1f;
        else if (amount < 100)
            loopDelay = 0.4f;


        // A zero award plays no loop sound and schedules no loop end.
        if (amount > 0)
        {
            AudioManager.Instance.playSound(_expLoopSound, 1, 1, 1, null);
            StartCoroutine(playLoopEnd(loopDelay));
        }
    }
    IEnumerator playLoopEnd(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        _expLoopSound.Stop();
        _expLoopSound.loop = false;
        AudioManager.Instance.playSound(SoundIds.SOUND_EXP_LOOP_END);
    }

    /// <summary>
    /// Coins and crystals start counting one real-time second after displayResults, later than XP's
    /// 0.5 s.
    /// </summary>
    IEnumerator increaseVisualCoins(float delay, int amount)
    {
        yield return new WaitForSecondsRealtime(delay);
        _visualCoinsTarget += amount;
    }

    IEnumerator increaseVisualCrystals(float delay, int amount)
    {
        yield return new WaitForSecondsRealtime(delay);
        _visualCrystalsTarget += amount;
    }
    #endregion
}
