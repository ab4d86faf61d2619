/*
 * Shows progress as a filled image with a count label, plus a level label.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoopProgressBar : MonoBehaviour
{
    public Image fillImage;
    public Text progressText;
    public Text levelText;
    public void SetProgress(float inValue) {
        fillImage.fillAmount = inValue;
    }
    public void SetProgress(float inProgress, int MaxValue)
    {
        // For example, 7.6 with a MaxValue of 10 fills 0.76 of the bar, while the text reads
        // "7/10" because the cast truncates.
        SetProgress(inProgress / MaxValue);
        progressText.text = string.Format("{0}/{1}", (int)inProgress, MaxValue);
    }
    public void SetLevel(int inLevel)
    {
        levelText.text =  string.Format("{0} {1}", inLevel, Localizer.text("LVL_TEXT"));
    }
}
