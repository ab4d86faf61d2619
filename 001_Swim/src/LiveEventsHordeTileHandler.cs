/*
 * Horde variant of the live event tile: titles come from a localized key per zero-based event
 * level, no chest is set up, and progress is the share of rewards already earned. When unlock
 * requirements are not met, it disables the play button itself and picks the paid or free label.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiveEventsHordeTileHandler : LiveEventsTileHandler
{
    protected override void SetUpTileComponents(bool DoNotCheckLiveEventsCompletionStatus = false)
    {
        LiveEventsAllBackgroundsHandlerRef = LiveEventsPanelHandlerReference.HordeBackgroundsHandler;
        // The argument is ignored, and the base always runs with false, so completion checks
        // always happen.
        base.SetUpTileComponents(false);

        if (TypeTitleText)
        {
            // Level 0 gives the key HORDE_TITLE_LEVEL_1.
            TypeTitleText.text = Localizer.text("HORDE_TITLE_LEVEL_" + (_liveEvent.eventLevel + 1));
        }
    }

    public override string GetTittle(int eventLevel)
    {
        return Localizer.text("HORDE_TITLE_LEVEL_" + (eventLevel + 1));
    }

    protected override void SetupChest()
    {
        
    }

    protected override void SetUpUnlockRequirements()
    {
        base.SetUpUnlockRequirements();
    }

    protected override void UpdatePlayButtonActivityAndTexts(bool isActive)
    {
        if (!RequirementsWasMet)
        {
            // PlayButtonTexts[1] is the label for paid events and [0] the label for free ones, so
            // the array needs at least two entries.
            if (_liveEvent.entranceFeeCost > 0)
            {
                PlayButtonTexts[0].gameObject.SetActive(false);
                PlayButtonTexts[1].gameObject.SetActive(true);
            }
            else
            {
                PlayButtonTexts[0].gameObject.SetActive(true);
                PlayButtonTexts[1].gameObject.SetActive(false);
            }

            PlayButtonBackgroundColorImage.color = DisabledButtonBackgroundColor;
            PlayButtonTopColorImage.color = DisabledButtonForegroundColor;
            PlayButtonHandler.interactable = false;
            DisablealbeButtonHandler.SetState(false);
        }
        else
        {
            base.UpdatePlayButtonActivityAndTexts(isActive);
        }
    }

    public virtual float GetProgress()
    {
        // Stored progress divided by the reward count; for example, 2 earned out of 4 rewards
        // gives 0.5.
        return ((float)GameData.Instance.getLiveEventProgress(_liveEvent.tournamentId))/((float)_liveEvent.rewards.Count);
    }


    protected override void ShowRewards()
    {
        RewardProgressBarHandler.gameObject.SetActive(true);

        RewardProgressBarHandler.clearRewards();
        int i = 0;
        foreach (LiveEventReward LER in _liveEvent.rewards)
        {
            // Rank points go to the RewardRankPoints texts rather than the bar, which gets -1, so
            // that array needs one entry per reward.
            RewardProgressBarHandler.addReward(LER.rewardType, LER.amount, LER.chestName == string.Empty ? null : RewardChest, -1);
            RewardRankPoints[i].text = "+" + _liveEvent.rankPointsRewards[i];
            i++;
        }

        RewardProgressBarHandler.setProgress(GetProgress());
    }
}
