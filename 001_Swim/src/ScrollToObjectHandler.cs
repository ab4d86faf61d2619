/*
 * Tweens a ScrollRect horizontally so a chosen child sits near the viewport centre, then raises
 * onCompleteScrolling. GetHorizontalNormalizedPosition computes the target and caches the widths
 * that ScrollHorizontally checks.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollToObjectHandler : MonoBehaviour {

	public Vector2 Offset;

	ScrollRect scrollRect;

	public System.Action onCompleteScrolling;

	float scrollWidth;
	float contentWidth;

	public float time = 0.5f;
	
	protected virtual void Awake()
	{
		scrollRect = GetComponent<ScrollRect> ();
	}

	public void ScrollHorizontally( RectTransform rectTransform ){
		float horizontalNormalizedPosition = GetHorizontalNormalizedPosition (rectTransform);
		// When the content is no wider than the viewport, nothing can scroll, so no tween is
		// started.
		if (contentWidth <= 0) {
			return;
		}
		iTween.Stop(gameObject);
		iTween.ValueTo( gameObject, iTween.Hash( "from", scrollRect.horizontalNormalizedPosition, "to", horizontalNormalizedPosition, "time", time,
			"easeType", iTween.EaseType.easeOutCubic, "onupdate", "updateAnim", "oncomplete", "onComplete" ) );
	}

	/// <summary>
	/// Example with child x 800, Offset.x 0, viewport 400 and content 2000: (800 − 200) / (2000 −
	/// 400) = 0.375, clamped to the range 0 to 1.
	/// </summary>
	public float GetHorizontalNormalizedPosition( RectTransform rectTransform ){
		float horizontalNormalizedPosition = rectTransform.anchoredPosition.x + Offset.x * 0.5f;
		scrollWidth = scrollRect.GetComponent<RectTransform> ().rect.width;
		contentWidth = scrollRect.content.GetComponent<RectTransform> ().sizeDelta.x;
		horizontalNormalizedPosition -= scrollWidth * 0.5f;
		contentWidth -= scrollWidth;
		horizontalNormalizedPosition = horizontalNormalizedPosition / contentWidth;
		horizontalNormalizedPosition = Mathf.Clamp (horizontalNormalizedPosition, 0, 1);
		return horizontalNormalizedPosition;
	}

	protected void updateAnim( float value )
	{
		scrollRect.horizontalNormalizedPosition = value;
	}

	void onComplete(){
		if (onCompleteScrolling != null) {
			onCompleteScrolling();
		}
	}

}
