using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A message shown over a character or objective, for a while or until replaced.</summary>
public class IngameTextHandler : MonoBehaviour
{
    public Text textBase;

    public void showText(string text)
    {
        StopAllCoroutines();
        textBase.text = text;
        textBase.gameObject.SetActive(true);
    }

    public void showText(string text, float duration)
    {
        showText(text);
        // A duration of 0 keeps the text until it is replaced or hidden.
        if (duration > 0f)
        {
            StartCoroutine(hideAfter(duration));
        }
    }

    /// <summary>Changes the text without showing it or changing how long it stays.</summary>
    public void setText(string text)
    {
        textBase.text = text;
    }

    /// <summary>Changes the text, and shows it when show is set.</summary>
    public void setText(string text, bool show)
    {
        setText(text);
        if (show)
        {
            textBase.gameObject.SetActive(true);
        }
    }

    public void hideText()
    {
        StopAllCoroutines();
        textBase.gameObject.SetActive(false);
    }

    private IEnumerator hideAfter(float duration)
    {
        yield return new WaitForSeconds(duration);
        textBase.gameObject.SetActive(false);
    }
}
