/*
 * Animate resets the timer and shows the object; Update then raises it at riseSpeed per second and
 * fades its text over duration, hiding it when time is up.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>A floating text that rises and fades out, then turns itself off.</summary>
public class TextFloatFade : MonoBehaviour
{
    public Text text;
    public float duration = 1f;
    public float riseSpeed = 1f;

    private float _elapsed;
    private bool _animating;

    public void Animate()
    {
        _elapsed = 0f;
        _animating = true;
        gameObject.SetActive(true);
    }

    void Update()
    {
        if (!_animating)
        {
            return;
        }
        _elapsed += Time.deltaTime;
        transform.position = transform.position + Vector3.up * riseSpeed * Time.deltaTime;
        Color color = text.color;
        // Alpha falls linearly: with duration 1, 0.25 s elapsed gives 0.75, and Clamp01 holds it
        // at 0 on a frame that overshoots.
        color.a = Mathf.Clamp01(1f - _elapsed / duration);
        text.color = color;
        if (_elapsed >= duration)
        {
            _animating = false;
            gameObject.SetActive(false);
        }
    }
}
