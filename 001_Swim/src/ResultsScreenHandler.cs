using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The results screen shown at the end of a mission: it shows success or failure, grants the coins
/// and gems picked up during play, and has the level record the mission's end (progress, stars,
/// achievements), and leads back to the menu, to the same mission again or on to the next.
/// </summary>
public class ResultsScreenHandler : MonoBehaviour
{
    public GameObject successPanel;
    public GameObject failurePanel;
    public Text coinsText;
    public Text gemsText;
    /// <summary>The mission's star rows, one per star condition.</summary>
    public MissionStarUIHandler[] stars;

    public void showResults(bool missionCompleted)
    {
        gameObject.SetActive(true);
        successPanel.SetActive(missionCompleted);
        failurePanel.SetActive(!missionCompleted);

        // What was picked up is kept whatever the outcome.
        int coins = GameData.Instance.getSessionCollected(GameCurrency.COINS);
        int gems = GameData.Instance.getSessionCollected(GameCurrency.GEMS);
        GameData.Instance.addCoins(coins, "Mission", true);
        GameData.Instance.addGems(gems, "Mission", true);
        coinsText.text = coins.ToString();
        gemsText.text = gems.ToString();

        LevelController.Instance.endGameEvents();
        GameData.Instance.savePlayerData();

        // After endGameEvents, which records the stars won.
        Mission mission = GameData.Instance.GetCurrentMission();
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].gameObject.SetActive(mission != null && i < mission.starConditionsList.Count && mission.starConditionsList[i] != null);
            if (stars[i].gameObject.activeSelf)
            {
                stars[i].SetStarCondition(mission.starConditionsList[i], GameData.Instance.getTotalMissionNo());
            }
        }
    }

    public void backToMenu()
    {
        GameData.Instance.exitToMenu();
    }

    public void repeatMission()
    {
        TransitionManager.Instance.transitionTo("Game");
    }

    /// <summary>The player's next mission: the one after the highest completed, or the one a star gate parks the player on.</summary>
    public void continueClicked()
    {
        GameData.Instance.setSessionDataForLevel(GameData.Instance.getCampaign().GetPlayerCurrentMissionNumber() - 1, null);
        TransitionManager.Instance.transitionTo("Game");
    }
}
