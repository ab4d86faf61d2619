/*
 * Shows a circle image by shrinking it from 1.3× while fading it in, and hides it by growing and
 * fading it out. isSelected turns repeated Select or Deselect calls into no-ops. When
 * animateFirstTime starts false, the first Select only activates the circle and sets the flag, so
 * later selects animate.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SelectionCircle : MonoBehaviour 
{
	public bool animateFirstTime;

	Image circleImage;
	bool isSelected;

	float showAnimLength = 0.6f;
	float hideAnimLength = 0.4f;

	Vector3 maxAnimScale = new Vector3( 1.3f, 1.3f, 1.3f );

	protected virtual void Awake()
	{
		circleImage = GetComponent<Image>();
	}

	public void Select()
	{
		if ( !isSelected )
		{
			gameObject.SetActive( true );

			if(!animateFirstTime)
			{
				animateFirstTime = true;
			}
			else
			{
				transform.localScale = maxAnimScale;
				iTween.Stop(gameObject);
				iTween.ScaleTo( gameObject, new Hashtable {{"scale", new Vector3(1, 1, 1)}, {"time", showAnimLength}, {"islocal", true},
					{"easetype", iTween.EaseType.easeOutCubic}, {"delay", 0.02f}} );

				iTween.ValueTo( gameObject, new Hashtable {{"from", circleImage.color.a}, {"to", 1f}, {"time", showAnimLength},
					{"easeType", iTween.EaseType.easeOutCubic}, {"onupdate", "updateAlpha"}} );
			}

			isSelected = true;
		}
	}

	public void Deselect()
	{
		if ( isSelected )
		{
			iTween.Stop(gameObject);
			iTween.ScaleTo( gameObject, new Hashtable {{"scale", maxAnimScale}, {"time", hideAnimLength}, {"islocal", true},
				{"easetype", iTween.EaseType.easeOutCubic}, {"delay", 0.02f}} );

			// disableObject runs only when the fade ends. A Select before then calls iTween.Stop,
			// which cancels that pending deactivation.
			iTween.ValueTo( gameObject, new Hashtable {{"from", circleImage.color.a}, {"to", 0f}, {"time", hideAnimLength},
				{"easeType", iTween.EaseType.easeOutCubic}, {"onupdate", "updateAlpha"}, {"oncomplete", "disableObject"}} );

			isSelected = false;
		}
	}

	protected virtual void updateAlpha( float a )
	{
		// The colour is forced to white, so any tint set in the editor is replaced.
		circleImage.color = new Color( 1f, 1f, 1f, a );
	}

	protected virtual void disableObject()
	{
		gameObject.SetActive( false );
	}

}
