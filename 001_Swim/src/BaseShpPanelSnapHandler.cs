/*
 * Positions the horizontal scroll content of the base shop on the crystal or gem section. OnEnable
 * jumps straight to the crystals section, sets the backdrop opacity and initializes the shop if
 * that has not happened yet. SnapTo tweens to a section through iTween, which calls MoveGuiElement
 * on each update.
 */
using UnityEngine;
using UnityEngine.UI;


public class BaseShpPanelSnapHandler : MonoBehaviour{

	//HUD References
	public BaseController BaseController;

	// Rect Transforms for snapping by moving the scroll panel content
	public ScrollRect scrollRect;
	public GameObject BlackBackgroundClickable;
	public RectTransform contentPanel;
	public RectTransform CrystalsFirstElement;
	public RectTransform GemsFirstElement;


	//When opening, 
	private void OnEnable(){

		RectTransform TheElementToSnapTo = CrystalsFirstElement;
		Canvas.ForceUpdateCanvases();
		Vector2 hold = contentPanel.anchoredPosition;
		// The target's offset is measured from CrystalsFirstElement in scroll-rect space and
		// negated, keeping only x. Here the target is that same element, so the destination is (0,
		// 0).
		Vector2 destination = -((Vector2)scrollRect.transform.InverseTransformPoint(TheElementToSnapTo.position) - (Vector2)scrollRect.transform.InverseTransformPoint(CrystalsFirstElement.position));
		destination.y = 0;

		MoveGuiElement (destination);

		// The backdrop is fully opaque when BaseController asks for it; otherwise its alpha is
		// 0.7.
		if (BaseController.GetGemsShopBackgroundFullBlack ()) {
			Color col = BlackBackgroundClickable.GetComponent<Image> ().color;
			col.a = 1;
			BlackBackgroundClickable.GetComponent<Image> ().color = col;
		} else {
			Color col = BlackBackgroundClickable.GetComponent<Image> ().color;
			col.a = 0.7f;
			BlackBackgroundClickable.GetComponent<Image> ().color = col;
		}

		if (!ShopManager.Instance.IsShopInitialized) {
			ShopManager.Instance.ForceShopInitialize (false);
		}
	}

	//SNAP TO SCROLLS
	public void SnapTo(int Section){

		RectTransform TheElementToSnapTo = null;

		switch (Section) {
		case 1:
			
			TheElementToSnapTo = CrystalsFirstElement;
			break;

		case 2:
			TheElementToSnapTo = GemsFirstElement;
			break;

		default:
			break;
		}


		if (TheElementToSnapTo != null) {
			Canvas.ForceUpdateCanvases();
			Vector2 hold = contentPanel.anchoredPosition;
			Vector2 destination = -((Vector2)scrollRect.transform.InverseTransformPoint(TheElementToSnapTo.position) - (Vector2)scrollRect.transform.InverseTransformPoint(CrystalsFirstElement.position));
			destination.y = 0;
			iTween.ValueTo(contentPanel.gameObject, iTween.Hash(
				"from", hold,
				"to", destination,
				"islocal", true,
				"time", 1f,
				"easetype", iTween.EaseType.easeOutSine,
				"onupdatetarget", gameObject,  // so you can make updates to objects other than this one.
				"onupdate", "MoveGuiElement"
			));
		}
	} 

	public void MoveGuiElement(Vector2 position){
		contentPanel.anchoredPosition = position;
	}
}
