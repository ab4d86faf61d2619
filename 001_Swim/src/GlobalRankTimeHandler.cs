/*
 * Shows a time and a bonus rank-point count in two UI Text fields, putting the points into a
 * localized format string.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GlobalRankTimeHandler : MonoBehaviour
{
    public Text time;
    public Text rankPoints;

    public void SetRankTime(TimeSpan time, int rankPoints)
    {
        this.time.text = time.ToString();
        this.rankPoints.text = string.Format(Localizer.text("BONUS_RANK_POINTS"), rankPoints);
    }
}
