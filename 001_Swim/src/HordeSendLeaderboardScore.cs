/*
 * Submits the finished horde run time to the event's leaderboards and measures how the player's
 * rank changed, for the results popup. sendScore starts a chain of callbacks: it gets or joins the
 * local tournament leaderboard, reads the player's position, and posts the score to the global
 * board, then the local one. It then reads the new position and fetches the local players. Each
 * network step retries after 1 real second while it fails, with no limit. The continue button
 * stays greyed and non-interactive until the new position is known. Update starts the swap
 * animation once the players have arrived and the results popup is visible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HordeSendLeaderboardScore : MonoBehaviour
{
    [Header("Leaderboards Popup")]
    public LeaderboardHandler leaderboardHandler;
    public GameObject leaderboardsResultPopup;
    public LeaderboardsResultPopup leaderboardsResultPopupScript;

    [Header("Continue Button")]
    public DelayedButton continueButton;
    public Image continueButtonImage;
    public Image continueButtonImageTop;
    Color _continueButtonImageColor;
    Color _continueButtonImageTopColor;
    Material _continueButtonImageTopMaterial;
    LiveEvent _liveEvent;
    /// <summary>
    /// Set when the local players arrive; Update clears it after starting the animation once.
    /// </summary>
    bool _sendScoreCompleted;
    int _localLeaderboardId;
    /// <summary>
    /// Position before this run's score is posted, or -1 without a record; the next field holds the
    /// position after posting.
    /// </summary>
    int _initialPlayerLeaderboardPosition;
    int _currentPlayerLeaderboardPosition;

    public void Start()
    {
        _liveEvent = GameData.Instance.getSessionLiveEvent();
        // The original colors and material are cached before the button is greyed, so
        // setContinueButtonState(true) can restore them.
        _continueButtonImageColor = continueButtonImage.color;
        _continueButtonImageTopColor = continueButtonImageTop.color;
        _continueButtonImageTopMaterial = continueButtonImageTop.material;
        setContinueButtonState(false);
    }

    void Update()
    {
        // Waits for both the player list and the visible popup, so the animation starts whichever
        // of the two arrives last.
        if (_sendScoreCompleted && leaderboardsResultPopup.gameObject.activeSelf)
        {
            _sendScoreCompleted = false;
            leaderboardsResultPopupScript.startSwapAnimation(_initialPlayerLeaderboardPosition, _currentPlayerLeaderboardPosition);
        }
    }

    void setContinueButtonState(bool state)
    {
        continueButton.interactable = state;
        if (state)
        {
            continueButtonImage.color = _continueButtonImageColor;
            continueButtonImageTop.color = _continueButtonImageTopColor;
            continueButtonImageTop.material = _continueButtonImageTopMaterial;
        }
        else
        {
            // In the disabled look each color becomes its grayscale value at 0.33 alpha, and the
            // top image loses its material.
            continueButtonImage.color = new Color(_continueButtonImageColor.grayscale, _continueButtonImageColor.grayscale, _continueButtonImageColor.grayscale, 0.33f);
            continueButtonImageTop.color = new Color(_continueButtonImageTopColor.grayscale, _continueButtonImageTopColor.grayscale, _continueButtonImageTopColor.grayscale, 0.33f);
            continueButtonImageTop.material = null;
        }
    }

    void requestLocalPlayersCompleted(List<LeaderboardPlayer> players)
    {
        _sendScoreCompleted = true;
        leaderboardsResultPopupScript.swapPlayerPosition(players, _initialPlayerLeaderboardPosition, _currentPlayerLeaderboardPosition);
    }

    void requestLocalPlayers()
    {
        leaderboardHandler.SetThrobberActive(false);
        leaderboardHandler.local.SetTournament(GameData.Instance.getTournamentLeagueIndex(_liveEvent.eventType, _liveEvent.eventLevel), _liveEvent.eventLevel);
        leaderboardHandler.SetLocalLeaderboardId(_localLeaderboardId, false);
        leaderboardHandler.RequestLocalPlayers(requestLocalPlayersCompleted);
    }

    void getPlayerCurrentLeaderboardPositionCompleted(bool success, PlayerRecord playerRecord)
    {
        if (!success)
        {
            StartCoroutine(getPlayerCurrentLeaderboardPosition(1f));
            return;
        }
        // A null record maps to -1.
        _currentPlayerLeaderboardPosition = playerRecord != null ? playerRecord.Position : -1;

        // Stored in hundredths of a second and truncated: 83.456 s gives 8345, the same scaling
        // used when the score was posted.
        int currentScore = (int)(HordeModeController.Instance.getHordeTime() * 100);
        GameData.Instance.setLastLiveEventTournamentResult(_liveEvent.tournamentId, _liveEvent.eventLevel, _currentPlayerLeaderboardPosition, currentScore);

        // This is the only place the button is enabled, after the new position is saved.
        setContinueButtonState(true);
        requestLocalPlayers();
    }

    IEnumerator getPlayerCurrentLeaderboardPosition(float delay = 0)
    {
        yield return new WaitForSecondsRealtime(delay);
        LeaderboardController.Instance.getPlayerScore(_localLeaderboardId, getPlayerCurrentLeaderboardPositionCompleted);
    }

    void sendLocalLeaderboardScoreCompleted(bool success)
    {
        if (!success)
        {
            StartCoroutine(sendLocalLeaderboardScore(1f));
            return;
        }

        StartCoroutine(getPlayerCurrentLeaderboardPosition());
    }

    IEnumerator sendLocalLeaderboardScore(float delay = 0)
    {
        yield return new WaitForSecondsRealtime(delay);
        int currentScore = (int)(HordeModeController.Instance.getHordeTime() * 100);
        LeaderboardController.Instance.setScore(_localLeaderboardId, currentScore, sendLocalLeaderboardScoreCompleted);
    }

    void sendGlobalLeaderboardScoreCompleted(bool success)
    {
        if (!success)
        {
            StartCoroutine(sendGlobalLeaderboardScore(1f));
            return;
        }

        StartCoroutine(sendLocalLeaderboardScore());
    }

    IEnumerator sendGlobalLeaderboardScore(float delay = 0)
    {
        yield return new WaitForSecondsRealtime(delay);
        int globalLeaderboardId = _liveEvent.globalLeaderboardId;
        // Score in hundredths of a second, truncated by the int cast.
        int hordeTime = (int)(HordeModeController.Instance.getHordeTime() * 100);
        LeaderboardController.Instance.setScore(globalLeaderboardId, hordeTime, sendGlobalLeaderboardScoreCompleted);
    }

    void getPlayerLeaderboardPositionCompleted(bool success, PlayerRecord playerRecord)
    {
        if (!success)
        {
            StartCoroutine(getPlayerLeaderboardPosition(1f));
            return;
        }
        _initialPlayerLeaderboardPosition = playerRecord != null ? playerRecord.Position : -1;
        StartCoroutine(sendGlobalLeaderboardScore());
    }

    IEnumerator getPlayerLeaderboardPosition(float delay = 0)
    {
        yield return new WaitForSecondsRealtime(delay);
        LeaderboardController.Instance.getPlayerScore(_localLeaderboardId, getPlayerLeaderboardPositionCompleted);
    }

    void getPlayerLeaderboardIdCompleted(bool success, int leaderboardId)
    {
        if (!success)
        {
            StartCoroutine(getPlayerLeaderboardId(1f));
            return;
        }
        if (leaderboardId < 0)
        {
            // A negative id means no local leaderboard yet. The player joins the tournament in the
            // league for this event's type and level, and the join reuses this callback to deliver
            // its id.
            LeaderboardController.Instance.JoinTournament(_liveEvent.tournamentId, _liveEvent.leagueIds[GameData.Instance.getTournamentLeagueIndex(_liveEvent.eventType, _liveEvent.eventLevel)], getPlayerLeaderboardIdCompleted);
            return;
        }
        _localLeaderboardId = leaderboardId;

        StartCoroutine(getPlayerLeaderboardPosition());
    }

    IEnumerator getPlayerLeaderboardId(float delay = 0)
    {
        yield return new WaitForSecondsRealtime(delay);

        float hordeRemainingTime = LiveEventsController.Instance.getRemainingTimeOfCurrentEvent();
        // With under 15 seconds left in the event, it polls every 0.1 real seconds until the
        // stored end timestamp is zero or less. It then stores a new timestamp: the system
        // timestamp plus the remaining time.
        if (hordeRemainingTime < 15f)
        {
            while (GameData.Instance.getLiveEventEndTimestamp() > 0)
            {
                yield return new WaitForSecondsRealtime(0.1f);
            }
            long hordeEndTimestamp = Utils.getSystemTimestamp() + LiveEventsController.Instance.getRemainingTimeOfCurrentEvent();
            GameData.Instance.setLiveEventEndTimestamp(hordeEndTimestamp);
        }
        LeaderboardController.Instance.GetLeaderboardId(_liveEvent.tournamentId, getPlayerLeaderboardIdCompleted);
    }

    public void sendScore()
    {
        leaderboardHandler.gameObject.SetActive(true);
        // Reset so that Update waits for this submission's players instead of acting on an earlier
        // result.
        _sendScoreCompleted = false;
        leaderboardHandler.SetThrobberActive(true);
        StartCoroutine(getPlayerLeaderboardId());
    }
}
