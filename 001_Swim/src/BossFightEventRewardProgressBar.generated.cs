/*
 * Reward progress bar that is visible only while the session live event has the "BOSSFIGHT" type.
 * It places reward markers from right to left and fills the bar from the opposite side, counting a
 * reward as gained once the clamped progress reaches that reward's evenly spaced threshold.
 */
using UnityEngine;
public class BossFightEventRewardProgressBar : RewardProgressBar
{
    protected override void Awake()
    {
        base.Awake();
        LiveEvent liveEvent = GameData.Instance.getSessionLiveEvent();
        gameObject.SetActive(liveEvent != null && liveEvent.eventType == "BOSSFIGHT");
    }

    protected override void updateRewardList()
    {
        base.updateRewardList();
        float step = _rewards.Count > 0 ? _progressBarWidth / _rewards.Count : 0;
        for (int i = 0; i < rewardContainers.Count; ++i)
        {
            rewardContainers[i].rewardContainer.SetActive(i < _rewards.Count);
            if (i < _rewards.Count)
            {
                RectTransform rect = rewardContainers[i].rewardContainer.GetComponent<RectTransform>();
                // Markers are laid out in reverse: with 4 rewards and a 400-wide bar the step is
                // 100, so reward 0 sits at 300 and reward 3 at 0, each shifted left by half a
                // reward width.
                rect.anchoredPosition = new Vector2(step * (_rewards.Count - i - 1) - _rewardWidth * 0.5f, rect.anchoredPosition.y);
            }
        }
    }

    public override void setProgress(float progress)
    {
        // The unclamped value is kept in _progress, while the clamped copy drives the visuals.
        _progress = progress;
        _numberOfGainedRewards = 0;
        progress = Mathf.Clamp(progress, 0, 1);
        for (int i = 0; i < rewardContainers.Count && i < _rewards.Count; ++i)
        {
            // With 4 rewards the thresholds are 0.25, 0.5, 0.75 and 1.0, so the last reward needs
            // full progress.
            float threshold = (1f + i) / _rewards.Count;

            if (progress >= threshold)
            {
                _numberOfGainedRewards++;
            }

            rewardContainers[i].rewardBG.gameObject.SetActive(progress >= threshold);
            rewardContainers[i].rewardIcon.material = progress >= threshold ? _shineMaterial : null;

            // Once a checkmark is shown it is skipped here, so it and its particle stay on even if
            // progress later drops.
            if (!rewardContainers[i].checkmark.activeSelf && rewardContainers[i].archievedParticle)
            {
                rewardContainers[i].archievedParticle.SetActive(progress >= threshold);
                rewardContainers[i].checkmark.SetActive(progress >= threshold);
            }
        }
        // The fill is inverted: progress 0.25 gives a fill amount of 0.75.
        fillbar.fillAmount = 1f - progress;
    }
}
