using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A timer shown over a character while an effect lasts: its fill image empties over the duration,
/// and it removes itself when the time is up or its owner is gone.
/// </summary>
public class DurationElement : MonoBehaviour
{
    public Image fillImage;

    private GameObject _owner;
    private float _duration;
    private float _startTimestamp;
    private bool _counting;

    public void assignOwner(GameObject owner)
    {
        _owner = owner;
    }

    public void SetDuration(float duration)
    {
        _duration = duration;
    }

    public void StartCounting()
    {
        _counting = true;
        refreshStartTimestamp();
    }

    /// <summary>Counts the duration again from now.</summary>
    public void refreshStartTimestamp()
    {
        _startTimestamp = Time.time;
    }

    void Update()
    {
        if (!_counting)
        {
            return;
        }
        float left = _duration - (Time.time - _startTimestamp);
        if (fillImage)
        {
            fillImage.fillAmount = _duration > 0f ? Mathf.Clamp01(left / _duration) : 0f;
        }
        if (left <= 0f || _owner == null)
        {
            Destroy(gameObject);
        }
    }
}
