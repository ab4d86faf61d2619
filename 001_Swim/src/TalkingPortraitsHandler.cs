using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tutorial's talking head: a portrait with a speech text that is shown, changed and faded out.
/// </summary>
public class TalkingPortraitsHandler : MonoBehaviour
{
	public GameObject TalkingHead;
	public Text SpeechText;
	public CanvasGroup FadeGroup;

	private float _fadeTime;
	private float _fadeLeft;

	public void ShowTalkingHead()
	{
		gameObject.SetActive(true);
		_fadeLeft = 0f;
		if (TalkingHead != null)
		{
			TalkingHead.SetActive(true);
		}
		if (FadeGroup != null)
		{
			FadeGroup.alpha = 1f;
		}
	}

	public void SetText(string text)
	{
		if (SpeechText != null)
		{
			SpeechText.text = text;
		}
	}

	/// <summary>
	/// Fades the head out over fadeTime seconds; 0 hides it at once.
	/// </summary>
	public void HideTalkingHead(float fadeTime)
	{
		_fadeTime = fadeTime;
		_fadeLeft = fadeTime;
		if (fadeTime <= 0f)
		{
			hide();
		}
	}

	private void Update()
	{
		if (_fadeLeft <= 0f)
		{
			return;
		}
		_fadeLeft -= Time.unscaledDeltaTime;
		if (FadeGroup != null)
		{
			FadeGroup.alpha = Mathf.Clamp01(_fadeLeft / _fadeTime);
		}
		if (_fadeLeft <= 0f)
		{
			hide();
		}
	}

	private void hide()
	{
		_fadeLeft = 0f;
		if (TalkingHead != null)
		{
			TalkingHead.SetActive(false);
		}
	}
}
