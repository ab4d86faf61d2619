/*
 * Pins a notification badge to the nearest visible edge of a scroll view when its home spot
 * scrolls out of sight, and shows an arrow on that side. Awake moves the badge into the content
 * and records its home local position. LateUpdate compares the content's offset with the visible
 * width each frame. The arrows animate only when the side changes.
 */
using UnityEngine;

public class ScrollViewNotification : MonoBehaviour {
	
	public RectTransform ScrollViewContent;
	public GameObject LeftArrow;
	public GameObject RightArrow;

	RectTransform rectTransform;
	Vector3 initialPosition;

	float scrollVisibleAreaWidth;
	float offset = 70;
	float verticalPosition = -55;

	int previousDirection;
	int currentDirection;

	protected virtual void Awake()
	{
		rectTransform = GetComponent<RectTransform> ();
		rectTransform.SetParent (ScrollViewContent);
		initialPosition = rectTransform.localPosition;
		LeftArrow.transform.localScale = new Vector3 (1,0,1);
		RightArrow.transform.localScale = new Vector3 (1,0,1);
		scrollVisibleAreaWidth = ScrollViewContent.parent.GetComponent<RectTransform> ().rect.width;
	}

	protected virtual void LateUpdate()
	{
		// This is the badge's home x as seen in the viewport. With a width of 600 and an offset of
		// 70, values above 670 pin it at x 530 and values below −70 pin it at x 70.
		float currentLocalPosition = ScrollViewContent.localPosition.x + initialPosition.x;
		Vector3 position;

		if (currentLocalPosition > scrollVisibleAreaWidth + offset) {
			
			position = new Vector3(scrollVisibleAreaWidth - offset, verticalPosition, initialPosition.z);
			// Subtracting the content position turns the viewport coordinate back into
			// content-local space, because the badge is a child of the content.
			position = position - ScrollViewContent.localPosition;
			currentDirection = 1;
		
		} else if (currentLocalPosition < -offset) {

			position = new Vector3(offset, verticalPosition, initialPosition.z);
			position = position - ScrollViewContent.localPosition;
			currentDirection = -1;

		} else {
			position = initialPosition;
			currentDirection = 0;
		}

		rectTransform.localPosition = position;

		if (previousDirection != currentDirection) {

			if(currentDirection == -1){
				animateArrow(0, RightArrow);
				animateArrow(1, LeftArrow);
			}		
			else if(currentDirection == 1){
				animateArrow(1, RightArrow);
				animateArrow(0, LeftArrow);
			}
			else{
				animateArrow(0, RightArrow);
				animateArrow(0, LeftArrow);
			}

			previousDirection = currentDirection;
		}

	}

	void animateArrow(float scale, GameObject target){
		iTween.Stop(target);
		// The scale doubles as the duration, so a hide (0) ends at once and a show takes 1 s.
		iTween.ScaleTo(target, new Vector3(1, scale, 1), scale);
	}

	private void animateNotification()
	{
		iTween.Stop(gameObject);
		rectTransform.localScale = new Vector3( 1f, 1f, 1f );
		iTween.PunchScale( gameObject, new Vector3( 1f, 1f, 0f ), 1f );
	}
	
}
