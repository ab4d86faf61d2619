using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's rank bar on the results and live events screens: shows the rank level and rank
/// points, and counts the points up to a new total.
/// </summary>
public class RankPointsHandler : MonoBehaviour
{
    /// <summary>The "+N" label of the points just earned.</summary>
    public Text rankPointsEarnedText;

    /// <summary>The popup shown when the player reaches a new rank.</summary>
    public GameObject RankUpPopup;

    /// <summary>Whether the rank-up popup may be shown after this result.</summary>
    public bool canShowRankUpPopup;

    /// <summary>Labels of the rank level and the rank points, set by the scene.</summary>
    public Text rankLevelText;
    public Text rankPointsText;

    private int _shownRankPoints;
    private Coroutine _countCoroutine;

    /// <summary>
    /// Shows rankLevel and counts the shown points to rankPoints over duration seconds, starting
    /// after delay seconds (real time, so a paused game still counts). With no delay and no
    /// duration the values are shown at once. A call stops the count of the previous one.
    /// </summary>
    public void setRankPoints(float rankLevel, int rankPoints, float delay = 0f, float duration = 0f)
    {
        if (_countCoroutine != null)
        {
            StopCoroutine(_countCoroutine);
            _countCoroutine = null;
        }

        if (rankLevelText != null)
        {
            rankLevelText.text = ((int)rankLevel).ToString();
        }

        if (delay <= 0f && duration <= 0f)
        {
            showRankPoints(rankPoints);
            countEnded();
            return;
        }
        _countCoroutine = StartCoroutine(countRankPoints(rankPoints, delay, duration));
    }

    private IEnumerator countRankPoints(int targetPoints, float delay, float duration)
    {
        if (delay > 0f)
        {
            yield return new WaitForSecondsRealtime(delay);
        }

        int startPoints = _shownRankPoints;
        float elapsed = 0f;
        while (elapsed < duration)
        {
            showRankPoints(Mathf.RoundToInt(Mathf.Lerp(startPoints, targetPoints, elapsed / duration)));
            yield return null;
            elapsed += Time.unscaledDeltaTime;
        }
        showRankPoints(targetPoints);
        _countCoroutine = null;
        countEnded();
    }

    // A claim in the menu that raised the rank (RankUpRewardPanel.isShown) ends its count on the rank-up popup.
    private void countEnded()
    {
        if (RankUpRewardPanel.isShown && RankUpPopup != null)
        {
            RankUpPopup.GetComponent<RankUpRewardPanel>().Show();
        }
    }

    private void showRankPoints(int points)
    {
        _shownRankPoints = points;
        if (rankPointsText != null)
        {
            rankPointsText.text = points.ToString();
        }
    }
}
