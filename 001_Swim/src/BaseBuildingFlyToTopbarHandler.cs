/*
 * Plays a three-stage tween on a floating "+amount" label. First it grows to 4x scale while the
 * text fades in. Next it shrinks to 3x while the text fades out. Last it moves to
 * CurrencyFlyTarget while shrinking to half size. iTween chains the stages by calling the
 * onComplete methods by name. Call SetResourceAmount before Animate so OnTrasportCompleteAction
 * gets the right amount when the move ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;

// This part of the build base handles the "Flying currency" effect (the +50, for example, the floats towards the currency tracker)

public class BaseBuildingFlyToTopbarHandler : MonoBehaviour 
{

	public GameObject CurrencyFlyTarget;
	public Text ResourceAmountText;

	private float TimePassed;
	private bool FadeOutDone;

	public Action<int> OnTrasportCompleteAction;

	private int TransportAmount;

	/// <summary>
	/// Stores the amount later passed to OnTrasportCompleteAction and shows it with a leading plus;
	/// for example, 50 is shown as "+50".
	/// </summary>
	public void SetResourceAmount(int Amount)
	{
		TransportAmount = Amount;
		ResourceAmountText.text = "+" + Amount.ToString();
	}

	public void Animate()
	{
		// With no target, stage 3 would have nowhere to move, so nothing is shown or animated.
		if (CurrencyFlyTarget != null)
		{
			this.gameObject.SetActive(true);
			// Starting from zero scale makes stage 1 grow the label from nothing up to 4x.
			this.gameObject.transform.localScale = Vector3.zero;
			AnimationStage1();
			TimePassed = 0;
			FadeOutDone = false;
		}
	}

	// All 3 stages use the iTween plugin for animation

	void AnimationStage1()
	{
		Hashtable AnimationTable = new Hashtable();
		AnimationTable.Add("easeType", iTween.EaseType.easeOutSine);
		AnimationTable.Add("scale", Vector3.one * 4);
		AnimationTable.Add("time", 0.5f); 
		AnimationTable.Add("islocal", false);
		// iTween calls OnStage1Complete by name on this object after the 0.5 s scale, so renaming
		// that method breaks the chain.
		AnimationTable.Add("onComplete", "OnStage1Complete");

		iTween.FadeTo(ResourceAmountText.gameObject, 1, 0.1f);
		iTween.ScaleTo(this.gameObject, AnimationTable);
	}

	void OnStage1Complete()
	{
		AnimationStage2();
	}

    void AnimationStage2()
	{
		Hashtable AnimationTable = new Hashtable();
		AnimationTable.Add("easeType", iTween.EaseType.easeInSine);
		AnimationTable.Add("scale", Vector3.one * 3);
		AnimationTable.Add("time", 0.5f); 
		AnimationTable.Add("islocal", false);
		AnimationTable.Add("onComplete", "OnStage2Complete");

		iTween.ScaleTo(this.gameObject, AnimationTable);
		// The 0.65 s fade outlasts the 0.5 s scale, so the text is still fading during the first
		// part of stage 3.
		iTween.FadeTo(ResourceAmountText.gameObject, 0, 0.65f);
	}

	void OnStage2Complete()
	{
		AnimationStage3();
	}

	void AnimationStage3()
	{
		Hashtable AnimationTable = new Hashtable();
		AnimationTable.Add("easeType", iTween.EaseType.easeInSine);
		// The target position is read once, when this stage starts; if the target moves
		// afterwards, the label still flies to the old spot.
		AnimationTable.Add("position", CurrencyFlyTarget.transform.position);
		AnimationTable.Add("time", 0.55f);
		AnimationTable.Add("movetopath", false);
        AnimationTable.Add("isrect", false);
        AnimationTable.Add("delay", 0.01f);
        AnimationTable.Add("onComplete", "OnTransportComplete");
        AnimationTable.Add("onUpdate", "OnTransportUpdate");

        iTween.MoveTo(this.gameObject, AnimationTable);

        AnimationTable = new Hashtable();
        AnimationTable.Add("easeType", iTween.EaseType.linear);
        // This runs alongside the move over the same 0.55 s, shrinking linearly from 3x to half
        // size.
        AnimationTable.Add("scale", Vector3.one / 2);
		AnimationTable.Add("time", 0.55f); 
		AnimationTable.Add("islocal", false);

		iTween.ScaleTo(this.gameObject, AnimationTable);
	}
    private void OnTransportUpdate()
    {
        // TimePassed advances only on frames of the move tween and is reset to zero in Animate.
        TimePassed += Time.deltaTime;
        if (TimePassed > 0.75f && !FadeOutDone)
        {
            FadeOutDone = true;
        }
    }

	private void OnTransportComplete()
	{
		if (OnTrasportCompleteAction != null)
		{
			OnTrasportCompleteAction.Invoke(TransportAmount);
		}

		// The object is parked far off screen rather than deactivated, and it stays there until
		// the next Animate.
		this.gameObject.transform.position = new Vector3(-1000, -1000, 0);
	}
}
