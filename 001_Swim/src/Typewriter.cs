using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Types its Text's text out one character at a time, then calls onCompletionEnded once.
/// </summary>
public class Typewriter : MonoBehaviour
{
    private const float CHARACTERS_PER_SECOND = 30f;

    public Action onCompletionEnded;

    private Text _text;
    private string _fullText = string.Empty;
    private float _typed;
    private bool _completed = true;

    /// <summary>
    /// Types text from the start; an empty text completes at the next frame.
    /// </summary>
    public void setText(string text)
    {
        if (_text == null)
        {
            _text = GetComponent<Text>();
        }
        _fullText = text ?? string.Empty;
        _typed = 0f;
        _completed = false;
        _text.text = string.Empty;
    }

    /// <summary>
    /// Types the text the Text holds again from the start.
    /// </summary>
    public void reset()
    {
        if (_text == null)
        {
            _text = GetComponent<Text>();
        }
        setText(_completed ? _text.text : _fullText);
    }

    void Update()
    {
        if (_completed)
        {
            return;
        }
        _typed += Time.deltaTime * CHARACTERS_PER_SECOND;
        int shown = Mathf.Min((int)_typed, _fullText.Length);
        _text.text = _fullText.Substring(0, shown);
        if (shown == _fullText.Length)
        {
            _completed = true;
            if (onCompletionEnded != null)
            {
                onCompletionEnded();
            }
        }
    }
}
