using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A full-screen counter: each AnimateCounter shows a text that grows or shrinks from the start
/// scale to the standard one and leaves at the end scale, fading between the alphas set.
/// Only the values are kept; nothing is animated.
/// </summary>
public class FullScreenCountDownHandler : MonoBehaviour
{
    public Text counterText;

    private float _startScale = 1f;
    private float _standardScale = 1f;
    private float _endScale = 1f;
    private float _startAlpha = 1f;
    private float _standardAlpha = 1f;
    private float _endAlpha = 1f;

    public void SetStartScale(float scale)
    {
        _startScale = scale;
    }

    public void SetStandardScale(float scale)
    {
        _standardScale = scale;
    }

    public void SetEndScale(float scale)
    {
        _endScale = scale;
    }

    public void SetStartAlpha(float alpha)
    {
        _startAlpha = alpha;
    }

    public void SetStandardAlpha(float alpha)
    {
        _standardAlpha = alpha;
    }

    public void SetEndAlpha(float alpha)
    {
        _endAlpha = alpha;
    }

    public void AnimateCounter(string text)
    {
        gameObject.SetActive(true);
        if (counterText != null)
        {
            counterText.text = text;
        }
        transform.localScale = Vector3.one * _standardScale;
    }
}
