/*
 * Animates a chapter navigation dot between inactive (half transparent, 70% scale) and active
 * (opaque, full scale) through one tween value.
 */
using UnityEngine;
using UnityEngine.UI;

public class NavigationDot : MonoBehaviour
{
	public Image CircleIcon;

	/// <summary>
	/// This is the last applied value from 0 to 1. Tweens start from it, so an interrupted
	/// animation continues from the dot's current look.
	/// </summary>
	private float animValue;
	private bool isActive;

	public void SetActive(bool active)
	{
		// Calls with an unchanged state are ignored; isActive starts false, so a first
		// SetActive(false) does nothing.
		if (active != isActive)
		{
			isActive = active;
			float target = active ? 1 : 0;
			iTween.Stop(this.gameObject);
			// iTween calls updateAnimVal by its name on each update, so renaming that method stops
			// the animation.
			iTween.ValueTo(this.gameObject,
				iTween.Hash("from", animValue,
				"to", target,
				"time", .25f,
				"onupdate", "updateAnimVal",
				"easetype", iTween.EaseType.easeInCubic));
		}
	}

	private void updateAnimVal(float animVal)
	{
		// At 0 the alpha is 0.5 and the scale 0.7; at 1 both reach 1.
		CircleIcon.color = new Color(1, 1, 1, .5f + .5f * animVal);
		float scale = .7f + .3f * animVal;
		transform.localScale = new Vector2(scale, scale);
		animValue = animVal;
	}
}
