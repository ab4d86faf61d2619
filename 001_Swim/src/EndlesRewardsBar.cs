/*
 * Drives a sliding strip of reward slots for the coop live event. Slots are spawned side by side
 * in Awake, callers fill the list with AddReward, then InitializePanel binds the slots and
 * setProgress fills the active bar. RewardGiven marks a slot done and starts DelayUpdate, which
 * slides every slot left by one width over two seconds, snaps them back and rebinds their contents
 * one reward further on, so the strip appears to scroll. _currentRewardProgress and isFirstReward
 * together decide which reward each slot shows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndlesRewardsBar : MonoBehaviour
{
    public EndlesRewardsReward prefabToSpawn;
    public EndlesRewardsReward[] rewardsObjects;
    public RectTransform[] rewardsObjectsTransform;
    public Transform container;
    public int generateRewards = 5;
    protected List<RewardProgressBar.RewardItem> _rewards;
    protected float _overallProgress;
    protected int _numberOfGainedRewards;
    protected int _currentRewardProgress;
    protected int _currentRewardIndex;
    protected Image currentProgressbar;
    public Image firstProgressbar;
    float _currentProgress;
    float rewardsObjectsSize;
    protected bool isFirstReward = true;

    protected virtual void Awake()
    {
        // Outside a coop live event the bar hides itself and returns before any slots or reward
        // list are created.
        if (!GameData.Instance.isLiveEventCoop())
        {
            gameObject.SetActive(false);
            return;
        }
        _rewards = new List<RewardProgressBar.RewardItem>();
        rewardsObjects = new EndlesRewardsReward[generateRewards];
        rewardsObjectsTransform = new RectTransform[generateRewards];
        for (int i = 0; i < generateRewards; i++)
        {
            rewardsObjects[i] = Instantiate<EndlesRewardsReward>(prefabToSpawn, container);
            rewardsObjectsTransform[i] = rewardsObjects[i].GetComponent<RectTransform>();
            // The width is read once from the first spawned slot and reused as the spacing; a slot
            // 200 wide gives x = 0, 200, 400, 600, 800 for five slots.
            if (rewardsObjectsSize == 0)
            {
                rewardsObjectsSize = rewardsObjectsTransform[i].rect.size.x;
            }
            rewardsObjectsTransform[i].localPosition = new Vector3(rewardsObjectsSize * i, 0, 0);
        }
        // Before any reward is given, slot 0 shows only its empty bar and hides its reward
        // content.
        firstProgressbar = rewardsObjects[0].emptyProgressbar;
        firstProgressbar.gameObject.SetActive(true);
        rewardsObjects[0].rewardGO.SetActive(false);
    }

    public void RewardGiven()
    {
        // The first reward does not advance the index because UpdateRewardList already offsets by
        // one while isFirstReward is set.
        if (!isFirstReward)
        {
            _currentRewardProgress++;
        }
        rewardsObjects[_currentRewardIndex].RewardGiven();
        currentProgressbar = rewardsObjects[1].progressbar;
        StartCoroutine(DelayUpdate());
    }

    IEnumerator DelayUpdate()
    {
        float time = 0f;
        float moveFactor = 0f;
        while (time < 2f)
        {
            time += Time.deltaTime;
            // Adds half a width per second, so after two seconds the strip has moved about one
            // slot width (200 units for a slot 200 wide); the last frame can overshoot slightly.
            moveFactor += rewardsObjectsSize * Time.deltaTime / 2;
            for (int i = 0; i < rewardsObjects.Length; i++)
            {
                rewardsObjectsTransform[i].localPosition = new Vector3(rewardsObjectsSize * i - moveFactor, 0, 0);
            }
            yield return null;
        }
        // Snapping back to the start and then rebinding the shifted contents makes the slide look
        // like a one-step scroll.
        for (int i = 0; i < rewardsObjects.Length; i++)
        {
            rewardsObjectsTransform[i].localPosition = new Vector3(rewardsObjectsSize * i, 0, 0);
        }
        if (isFirstReward)
        {
            isFirstReward = false;
            firstProgressbar.gameObject.SetActive(false);
            rewardsObjects[0].rewardGO.SetActive(true);
        }
        UpdateRewardList();
        // Reapplies the stored progress to whichever bar UpdateRewardList just made current.
        setProgress(_currentProgress);
    }

    protected virtual void UpdateRewardList()
    {
        if (currentProgressbar)
        {
            currentProgressbar.fillAmount = 0;
        }
        // On the first panel, progress 0 gives index -1 and the loop starts at slot 1, so slot 1
        // shows reward 0. After the first reward, index 0 puts reward 0 in the unlocked slot 0 and
        // reward 1 in slot 1.
        var index = _currentRewardProgress - (isFirstReward ? 1 : 0);
        for (int i = (isFirstReward ? 1 : 0); i < rewardsObjects.Length; i++)
        {
            int newIndex = index + i;
            // Indices past the end are clamped, so trailing slots repeat the last reward.
            rewardsObjects[i].SetReward(_rewards[Mathf.Min(newIndex, _rewards.Count - 1)], i == 0);
            if (i == 0)
            {
                // Clears the done markers that SetReward turned on for the unlocked slot 0.
                for (int j = 0; j < rewardsObjects[i].doneStateGO.Length; j++)
                {
                    rewardsObjects[i].doneStateGO[j].SetActive(false);
                }
            }
        }
        if (isFirstReward)
        {
            currentProgressbar = firstProgressbar;
        }
        else
        {
            currentProgressbar = rewardsObjects[0].progressbar;
        }
    }

    public void AddReward(RewardType rewardType, int rewardAmount, TokenCurrencyChest chest, int RankPoints = -1)
    {
        // Rewards must be added before InitializePanel, since UpdateRewardList indexes into this
        // list.
        _rewards.Add(new RewardProgressBar.RewardItem(rewardType, rewardAmount, chest, RankPoints));
    }

    public void InitializePanel()
    {
        isFirstReward = true;
        // RewardGiven marks this slot done, which is where the next reward sits after the first
        // binding.
        _currentRewardIndex = 1;
        rewardsObjects[0].rewardGO.SetActive(false);
        UpdateRewardList();
    }

    public virtual void setProgress(float progress)
    {
        _currentProgress = progress;
        // Needs currentProgressbar, which InitializePanel sets through UpdateRewardList.
        currentProgressbar.fillAmount = _currentProgress;
    }
}
