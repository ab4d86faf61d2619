/*
 * Shows a won skill through a RewardPanelHandler. ShowCollectionReward stores the skill and shows
 * the panel. OnEnable wires the panel's continue and delayed-reveal callbacks and starts the chest
 * animation, and delayedShow3DReward swaps the chest for the skill's 3D preview. ContinueClicked
 * adds the skill to the player's bought skills, saves and hides.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class DailyRewardContent : MonoBehaviour {
    private Skill rewardedSkill;
    public RewardPanelHandler rewardPanel;
    public Text rewardDescriptionHeader;

    public CardsGivingPanelHandler cardsGivingPanel;

    /// <summary>
    /// The reason text is stored in the header, but the header stays hidden.
    /// </summary>
    public void SetReward(Skill skill, string reason) {
        rewardedSkill = skill;

        rewardDescriptionHeader.text = reason;
        rewardDescriptionHeader.gameObject.SetActive(false);
    }

    void OnEnable() {
        // Enabled without a skill, the panel hides itself at once and wires nothing.
        if (rewardedSkill == null) {
            rewardPanel.Hide(gameObject);
            return;
        }
        rewardPanel.ContinueClickedAction = ContinueClicked;
        rewardPanel.Delayed3DReward = DelayedRewardCoroutine;

        rewardPanel.baseOnEnable();
        StartCoroutine(chestShowAnimation());
    }

    IEnumerator chestShowAnimation() {
        rewardPanel.ChestParent.SetActive(true);
        // The tap-to-open button appears 250 ms after the chest.
        yield return CoroutineUtils.General.WaitFor250Ms;
        rewardPanel.TapToOpenButton.SetActive(true);
    }

    private void DelayedRewardCoroutine(float delay) {
        StartCoroutine(delayedShow3DReward(delay));
    }

    /// <summary>
    /// After the delay, it hides the header, rank and info, scales the reward up with an overshoot
    /// ease, shows particles and the description, and removes the chest. The continue button
    /// appears one second later.
    /// </summary>
    public IEnumerator delayedShow3DReward(float delay) {

        yield return new WaitForSeconds(delay);

        rewardPanel.HeaderUpText.gameObject.SetActive(false);
        rewardPanel.RankIcon.gameObject.SetActive(false);
        rewardPanel.InfoParent.gameObject.SetActive(false);

        var reward = rewardPanel.RewardParent;
        rewardPanel.RewardParent.SetActive(true);

        rewardPanel.skills3DPreview.SetSkill(rewardedSkill, true);
        iTween.ScaleTo(reward, iTween.Hash("scale", new Vector3(1, 1, 1), "time", 0.8f, "islocal", true, "easetype", iTween.EaseType.easeOutBack, "delay", 0.02f));
        rewardPanel.RewardParticles.gameObject.SetActive(true);
        bool isSkillAwarded = rewardedSkill != null;
        rewardPanel.setDescription(isSkillAwarded, rewardedSkill);
        rewardPanel.ChestParent.SetActive(false);
        yield return CoroutineUtils.General.WaitFor1000Ms;

        rewardPanel.showContinueButtonAndEnableFadeButton();
    }

    /// <summary>
    /// Requires a skill set through SetReward. The skill id is saved to player data before the
    /// panel hides.
    /// </summary>
    public void ContinueClicked() {
        GameData.Instance.AddBoughtSkillId(rewardedSkill.Id);
        GameData.Instance.savePlayerData();
        Hide();
    }

    /// <summary>
    /// A null skill shows nothing.
    /// </summary>
    public void ShowCollectionReward(Skill skill, string reasonOfTierReward = "") {
        if (skill != null) {
            SetReward(skill, reasonOfTierReward);
            rewardPanel.Show(gameObject);
        }
    }

    public void Hide() {
        rewardDescriptionHeader.gameObject.SetActive(false);
        rewardPanel.Hide(gameObject);
    }
}
