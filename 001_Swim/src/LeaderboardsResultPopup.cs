/*
 * Result popup that, on Start, shows either the versus score in the middle slot or the live event
 * time. swapPlayerPosition and startSwapAnimation take zero-based list indices, and both act only
 * when the current index is smaller than the initial one. The first moves the player at the
 * current index down to the initial index and shifts the entries between them up one slot; the
 * second animates that move using one-based ranks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LeaderboardsResultPopup : MonoBehaviour {

    public LiveEventTimer liveEventTimer;
    public LeaderboardHandler leaderboardHandler;
    public Text currentScore;
    public GameObject scoreObject;
    public GameObject scoreMiddelObject;
    public Text scoreMiddel;

    public void Start() {
        if (GameData.Instance.isLiveEventVersus()) {
            scoreMiddel.text = VersusModeController.Instance.GetPlayerScore().ToString();
            scoreMiddelObject.SetActive(true);
            scoreObject.SetActive(false);
        } else {
            currentScore.text = liveEventTimer.getTimeString();
        }
    }

    public void swapPlayerPosition(List<LeaderboardPlayer> players, int initialPlayerPosition, int currentPlayerPosition) {
        if (currentPlayerPosition < initialPlayerPosition) {
            LeaderboardPlayer player = players[currentPlayerPosition];

            // The moved player takes the one-based rank of the initial slot.
            player.localPosition = initialPlayerPosition + 1;
            // Example: current 1, initial 3 moves entries 2 and 3 to indices 1 and 2, lowering
            // their ranks by one, then places the saved player at index 3.
            for (int i = currentPlayerPosition; i < initialPlayerPosition; i++) {
                LeaderboardPlayer aux = players[i + 1];
                aux.localPosition--;
                players[i] = aux;
            }
            players[initialPlayerPosition] = player;
        }
    }

    public void startSwapAnimation(int initialPlayerPosition, int currentPlayerPosition) {
        if (initialPlayerPosition > currentPlayerPosition) {
            // Adding one converts the zero-based indices to displayed ranks.
            leaderboardHandler.AnimatePlayerAdvancement(initialPlayerPosition + 1, currentPlayerPosition + 1);
        }
    }
}
