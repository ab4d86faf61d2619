/*
 * Shows one reward slot. SetReward picks the icon and amount text from the reward type and toggles
 * the unlocked look, while RewardGiven applies the same unlocked look without changing the
 * content. The icon's starting material is cached in Awake so the shine can be restored after
 * SetReward sets it to null for locked slots.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndlesRewardsReward : MonoBehaviour
{
    public GameObject rewardGO;
    public Image rewardBG;
    public Image rewardIcon;
    public Text rewardAmount;
    public GameObject[] doneStateGO;
    public Image progressbar;
    public Image emptyProgressbar;
    public Sprite rewardIconCoins;
    public Sprite rewardIconGems;
    public Sprite rewardIconRankPoints;
    public Text rankingPointsAmount;
    protected Material _shineMaterial;
    bool _shineMaterialInitialized = false;

    void Awake()
    {
        _shineMaterial = rewardIcon.material;
        _shineMaterialInitialized = true;
    }

    public void SetReward(RewardProgressBar.RewardItem reward, bool unlocked)
    {
        // Coins, gems and chests keep the "x" prefix; rank points replace it with "+".
        rewardAmount.text = "x" + reward.rewardAmount;
        if (reward.rewardType == RewardType.REWARD_COINS)
        {
            rewardIcon.sprite = rewardIconCoins;
        }
        else if (reward.rewardType == RewardType.REWARD_GEMS)
        {
            rewardIcon.sprite = rewardIconGems;
        }
        else if (reward.rewardType == RewardType.REWARD_RANKPOINTS)
        {
            rewardAmount.text = "+" + reward.rewardAmount;
            rewardIcon.sprite = rewardIconRankPoints;
        }
        else if (reward.rewardType == RewardType.REWARD_CHEST)
        {
            rewardIcon.sprite = reward.chest.ChestIcon;
        }
        else
        {
            rewardAmount.text = "+" + reward.rewardRankPoints;
            rewardIcon.sprite = rewardIconRankPoints;
        }
        // The rank-points line is optional and is only filled when the slot has that text
        // assigned.
        if (rankingPointsAmount)
        {
            rankingPointsAmount.text = string.Format("+{0} {1}", reward.rewardRankPoints, Localizer.text("RANK_POINTS"));
        }
        if (unlocked)
        {
            rewardBG.gameObject.SetActive(true);
            rewardIcon.material = _shineMaterial;
            for (int i = 0; i < doneStateGO.Length; i++)
            {
                doneStateGO[i].SetActive(true);
            }
        }
        else
        {
            rewardBG.gameObject.SetActive(false);
            rewardIcon.material = null;
            for (int i = 0; i < doneStateGO.Length; i++)
            {
                doneStateGO[i].SetActive(false);
            }
        }
    }

    public void RewardGiven()
    {
        rewardBG.gameObject.SetActive(true);
        // Leaves the material untouched if Awake has not yet cached the shine material.
        if (_shineMaterialInitialized)
        {
            rewardIcon.material = _shineMaterial;
        }
        for (int i = 0; i < doneStateGO.Length; i++)
        {
            doneStateGO[i].SetActive(true);
        }
    }
}
