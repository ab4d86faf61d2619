/*
 * Submits the player's live-event result and then shows how their place on the local leaderboard
 * changed. The public sendScore starts a callback chain in which each completion handler starts
 * the next step: look up (or join) the tournament leaderboard id, read the player's position
 * before scoring, send the score to the global leaderboard, then to the local one, read the new
 * position, store the result and load the nearby players for the result popup. A failed step
 * retries itself after one real-time second. The Continue button stays disabled from Start until
 * the chain finishes or finds that the event is over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LiveEventSendLeaderboardScore : MonoBehaviour
{
    public LiveEventTimer liveEventTimer;

    [Header("Leaderboards Popup")]
    public LeaderboardHandler leaderboardHandler;
    public GameObject leaderboardsResultPopup;
    public LeaderboardsResultPopup leaderboardsResultPopupScript;
    public GameObject leaderboardsTournamentOverInfo;

    [Header("Continue Button")]
    public DelayedButton continueButton;
    public Image continueButtonImage;
    public Image continueButtonImageTop;

    /// <summary>
    /// Original button colours and material, captured in Start so that setContinueButtonState(true)
    /// can restore them after the greyed-out look.
    /// </summary>
    private Color _continueButtonImageColor;
    private Color _continueButtonImageTopColor;
    private Material _continueButtonImageTopMaterial;

    private LiveEvent _liveEvent;
    private bool _sendScoreCompleted;
    private int _localLeaderboardId;
    private int _initialPlayerLeaderboardPosition;
    private int _currentPlayerLeaderboardPosition;
    /// <summary>
    /// Number of failed leaderboard-id requests left before a reconnect is forced; it is reset to
    /// 10 after each reconnect.
    /// </summary>
    private int retryNumberToCount = 10;

    public void Start()
    {
        _continueButtonImageColor = continueButtonImage.color;
        _continueButtonImageTopColor = continueButtonImageTop.color;
        _continueButtonImageTopMaterial = continueButtonImageTop.material;

        setContinueButtonState(false);
    }

    private void Update()
    {
        // Player data may arrive before the popup is shown, so the animation waits for both
        // conditions. Clearing the flag makes it start only once.
        if(_sendScoreCompleted && leaderboardsResultPopup.gameObject.activeSelf)
        {
            _sendScoreCompleted = false;
            leaderboardsResultPopupScript.startSwapAnimation(_initialPlayerLeaderboardPosition, _currentPlayerLeaderboardPosition);
        }
    }

    private void setContinueButtonState(bool state)
    {
        continueButton.interactable = state;
        if(state)
        {
            continueButtonImage.color = _continueButtonImageColor;
            continueButtonImageTop.color = _continueButtonImageTopColor;
            continueButtonImageTop.material = _continueButtonImageTopMaterial;
        }
        else
        {
            // Disabled look: each colour becomes its own grey level at 33% opacity, and the top
            // image loses its material.
            continueButtonImage.color = new Color(_continueButtonImageColor.grayscale, _continueButtonImageColor.grayscale, _continueButtonImageColor.grayscale, 0.33f);
            continueButtonImageTop.color = new Color(_continueButtonImageTopColor.grayscale, _continueButtonImageTopColor.grayscale, _continueButtonImageTopColor.grayscale, 0.33f);
            continueButtonImageTop.material = null;
        }
    }

    private void requestLocalPlayersCompleted(List<LeaderboardPlayer> players)
    {
        // Set before the swap so that Update can start the animation on a later frame, once the
        // popup is active.
        _sendScoreCompleted = true;
        leaderboardsResultPopupScript.swapPlayerPosition(players, _initialPlayerLeaderboardPosition, _currentPlayerLeaderboardPosition);
    }

    private void requestLocalPlayers()
    {
        leaderboardHandler.SetThrobberActive(false);
        // The second argument is true only when the session event type is "VERSUS".
        leaderboardHandler.SetLocalLeaderboardId(_localLeaderboardId, _liveEvent.eventType == "VERSUS");
        leaderboardHandler.RequestLocalPlayers(this.requestLocalPlayersCompleted);
    }

    private void getPlayerCurrentLeaderboardPositionCompleted(bool success, PlayerRecord playerRecord)
    {
        // Unity reports a destroyed component as null here, so a callback that arrives after this
        // object is gone returns before calling StartCoroutine on it.
        if (this == null) { return; } // this object was destroyed
        
        if(!success)
        {
            // There is no retry limit: this step repeats every second until it succeeds.
            StartCoroutine(getPlayerCurrentLeaderboardPosition(1f));
            return;
        }

        // Set to -1 when the server returns no record for the player.
        _currentPlayerLeaderboardPosition = playerRecord != null ? playerRecord.Position : -1;

        // This is the LiveEventTimer tick count in hundredths of a second, so 83.27 s becomes
        // 8327. Versus events store the versus score instead.
        int ltime = (int)(liveEventTimer.getTime() * 100.0f);
        if (_liveEvent.eventType == "VERSUS")
            ltime = VersusModeController.Instance.GetPlayerScore();

        GameData.Instance.setLastLiveEventTournamentResult(_liveEvent.tournamentId, _liveEvent.eventLevel, _currentPlayerLeaderboardPosition, ltime);

        // Continue becomes usable as soon as the result is stored, before the neighbouring players
        // are loaded.
        setContinueButtonState(true);
        requestLocalPlayers();
    }

    private IEnumerator getPlayerCurrentLeaderboardPosition(float delay = 0.0f)
    {
        yield return new WaitForSecondsRealtime(delay);
        LeaderboardController.Instance.getPlayerScore(_localLeaderboardId, getPlayerCurrentLeaderboardPositionCompleted);
    }

    private void sendLocalLeaderboardScoreCompleted(bool success)
    {
        if (this == null) { return; } // this object was destroyed

        if (!success)
        {
            StartCoroutine(sendLocalLeaderboardScore(1f));
            return;
        }

        StartCoroutine(getPlayerCurrentLeaderboardPosition());
    }

    private IEnumerator sendLocalLeaderboardScore(float delay = 0.0f)
    {
        yield return new WaitForSecondsRealtime(delay);

        // if less than 3s of the event remain or the event has ended, show the Leaderboards Over notification
        float liveEventRemainingTime = LiveEventsController.Instance.getRemainingTimeOfCurrentEvent();
        // Checked after any retry delay. With under 3 seconds left, or no stored end timestamp,
        // the score is not sent: the tournament-over info is shown, Continue is enabled and the
        // chain stops, so no result is stored for this run.
        if (liveEventRemainingTime < 3f || GameData.Instance.getLiveEventEndTimestamp() <= 0)
        {
            leaderboardsTournamentOverInfo.SetActive(true);
            leaderboardHandler.SetThrobberActive(false);
            setContinueButtonState(true);
            yield break;
        }

        // Same hundredths-of-a-second value as the global submission, or the versus score.
        int currentScore = (int)(liveEventTimer.getTime() * 100.0f);
        if (GameData.Instance.isLiveEventVersus())
        {
            currentScore = VersusModeController.Instance.GetPlayerScore();
        }
        LeaderboardController.Instance.setScore(_localLeaderboardId, currentScore, sendLocalLeaderboardScoreCompleted);
    }

    private void sendGlobalLeaderboardScoreCompleted(bool success)
    {
        if (this == null) { return; } // this object was destroyed

        if (!success)
        {
            StartCoroutine(sendGlobalLeaderboardScore(1f));
            return;
        }

        // The local submission starts only after the global one has succeeded, so a local failure
        // never resends the global score.
        StartCoroutine(sendLocalLeaderboardScore());
    }

    private IEnumerator sendGlobalLeaderboardScore(float delay = 0.0f)
    {
        yield return new WaitForSecondsRealtime(delay);
        int liveEventTime = (int)(liveEventTimer.getTime() * 100.0f);
        if (GameData.Instance.isLiveEventVersus())
            liveEventTime = VersusModeController.Instance.GetPlayerScore();

        LeaderboardController.Instance.setScore(_liveEvent.globalLeaderboardId, liveEventTime, sendGlobalLeaderboardScoreCompleted);
    }

    private void getPlayerLeaderboardPositionCompleted(bool success, PlayerRecord playerRecord)
    {
        if (this == null) { return; } // this object was destroyed

        if(!success)
        {
            StartCoroutine(getPlayerLeaderboardPosition(1f));
            return;
        }

        // Position read before any score is sent in this run; it is the starting point of the swap
        // animation.
        _initialPlayerLeaderboardPosition = playerRecord != null ? playerRecord.Position : -1;

        StartCoroutine(sendGlobalLeaderboardScore());
    }

    private IEnumerator getPlayerLeaderboardPosition(float delay = 0.0f)
    {
        yield return new WaitForSecondsRealtime(delay);
        LeaderboardController.Instance.getPlayerScore(_localLeaderboardId, getPlayerLeaderboardPositionCompleted);
    }

    private void getPlayerLeaderboardIdCompleted(bool success, int leaderboardId)
    {
        if (this == null) { return; } // this object was destroyed

        if (!success)
        {
            // Counting down from 10, ten failures bring the counter to 0, and the eleventh forces
            // a reconnect and resets it, but only if the manager exists and is initialized.
            // Otherwise the counter keeps falling below zero and plain retries go on.
            if (retryNumberToCount <= 0 && SWIMManager.Instance != null && SWIMManager.IsInitialized)
            {
                SWIMManager.Instance.ConnectionService.ServerErrorMessage = null;
                SWIMManager.Instance.StartReconnect();
                retryNumberToCount = 10;
            }
            else
                retryNumberToCount--;

            StartCoroutine(getPlayerLeaderboardId(1f));
            return;
        }

        // if player is not participating in leaderboard yet, join it
        if(leaderboardId < 0)
        {
            // The league index follows from the event type and level and selects the entry in
            // leagueIds.
            int leagueIndex = GameData.Instance.getTournamentLeagueIndex(_liveEvent.eventType, _liveEvent.eventLevel);
            LeaderboardController.Instance.JoinTournament(_liveEvent.tournamentId, _liveEvent.leagueIds[leagueIndex], getPlayerLeaderboardIdCompleted);
            return;
        }

        _localLeaderboardId = leaderboardId;
        StartCoroutine(getPlayerLeaderboardPosition());
    }

    private IEnumerator getPlayerLeaderboardId(float delay = 0.0f)
    {
        yield return new WaitForSecondsRealtime(delay);
        LeaderboardController.Instance.GetLeaderboardId(_liveEvent.tournamentId, getPlayerLeaderboardIdCompleted);
    }

    public void sendScore()
    {
        // The session event is read again on each call, and every later step uses this cached
        // value.
        _liveEvent = GameData.Instance.getSessionLiveEvent();

        leaderboardHandler.gameObject.SetActive(true);
        // Points the local leaderboard view at this event's league index and level.
        leaderboardHandler.local.SetTournament(GameData.Instance.getTournamentLeagueIndex(_liveEvent.eventType, _liveEvent.eventLevel), _liveEvent.eventLevel);

        _sendScoreCompleted = false;
        // The throbber shows while the chain runs. It is hidden when local players are requested
        // or when the event turns out to be over.
        leaderboardHandler.SetThrobberActive(true);

        StartCoroutine(getPlayerLeaderboardId());
    }
}
