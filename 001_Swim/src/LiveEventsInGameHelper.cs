/*
 * Holds scene references to the live event's in-game UI, including the reward bar, the team panels
 * and the top player lists, for other code to reach.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiveEventsInGameHelper : MonoBehaviour
{
    public WaveClearedPanelHandler waveClearedPanelHandlerSmall;
    public CoopMainCanvas coopMainCanvas;
    public EndlesRewardsBar endlesRewardsBar;
    public LiveEventTeamPanel[] VersusTeamPanel;
    public LiveEventTeamPanel[] CoopTeamPanel;
    public LiveEventTopPlayers[] topPlayersList;
    public LiveEventPlayerKillShowHandler killedPlayersTable;
    public FullScreenCountDownHandler coopFullScreenCountDownHandler;
}
