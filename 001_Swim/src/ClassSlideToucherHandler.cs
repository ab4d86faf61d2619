using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//This calls function in PassiveSkillsPanelHandler based on which way player swipe
public class ClassSlideToucherHandler : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler{

	/// <summary>
	/// Pages the panel once per drag: the first move past the threshold fires and later moves in
	/// the same drag do nothing.
	/// </summary>
	public PassiveSkillsPanelHandler PassiveSkillsPanelHandlerRef;
	bool isSliding;
	Vector3 lastMovePosition;
	public int MinimumSlideRangeToRegister=30;//how much swipe is registered as slide

	public void OnDrag(PointerEventData eventData){
		if(isSliding){//are we still sliding?
			// Positive when the finger moved left of where the drag began, measured from the begin
			// point rather than the last frame.
			float delta=lastMovePosition.x-eventData.position.x;
			if(delta >MinimumSlideRangeToRegister){//sliding to right theni now left?
				PassiveSkillsPanelHandlerRef.NextPioneer();
				// Clearing the flag stops one long swipe from paging through several characters.
				isSliding=false;
			}else if(delta <(MinimumSlideRangeToRegister*-1)){//sliding left then to right?
				PassiveSkillsPanelHandlerRef.PreviousPioneer();
				isSliding=false;
			}

		}

	}
	public void OnEndDrag(PointerEventData eventData){
		isSliding=false;
	}

	public void OnBeginDrag(PointerEventData eventData){
		if(!isSliding){//slide not already started, turn on
			isSliding=true;
		}

		// Every drag measures from its own start point.
		lastMovePosition=eventData.position;

	}

}
