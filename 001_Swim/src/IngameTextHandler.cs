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
        StartCoroutine(hideAfter(duration));
    }

    private IEnumerator hideAfter(float duration)
    {
        yield return new WaitForSeconds(duration);
        textBase.gameObject.SetActive(false);
    }
}
