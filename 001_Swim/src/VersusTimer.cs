/*
 * Counts down a live-event versus match and drives its UI. setTimer records an end time from
 * Time.time, and each frame Update shows the remaining whole seconds as minutes:seconds, sets the
 * fill amount and tints the fill image. In the last ten seconds it plays a sound and a full-screen
 * counter once per second and pulses the text's alpha and scale. On Awake the object deactivates
 * itself unless a live versus event is running.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersusTimer : MonoBehaviour 
{
	// the component for the timer text
	public Text timerText;
	
	public Image timerFill;
	public CanvasGroup timerTextCanvasGroup;
	public FullScreenCountDownHandler FullScreenCountDownHandlerRef;
	
	public Image FillmageRef;
	public Color FullTimeColor, MidTimeColor, EndTimeColor;
	
	public SoundIds soundToPlayOn10sTick = SoundIds.SOUND_NONE;
	
	// the time at which the timer expires
	private float _endTime = 0f;
	private float _totalTime = 0f;

	private float _nextAlphaTime = 0f;
	private bool _doSecondTick = true;

	public void setTimer(float totalTime) 
	{
		_endTime = Time.time + totalTime;
		_totalTime = totalTime;
	}
	
	public float getTimeLeft() 
	{
		return Mathf.Max(_endTime - Time.time, 0f);
	}

	// Shown only for live versus events
	private void Awake() {
		gameObject.SetActive(GameData.Instance.isLiveEventVersus());
	}

	void Update() 
	{
		if (_totalTime > 0f) 
		{
			// get the time left
			int timeLeft = (int)getTimeLeft();
			timerText.text = string.Format("{0:0}:{1:00}", (timeLeft/60), (timeLeft%60));
			// The float divisor keeps this from being integer division: 90 seconds left of 120
			// gives 0.75.
			timerFill.fillAmount = (timeLeft / _totalTime);
			
			if(timeLeft <= 10f && timeLeft > 0)
			{
				if(_doSecondTick) //doing a nice 1 tick per second
				{
					if(soundToPlayOn10sTick != SoundIds.SOUND_NONE)
						AudioManager.Instance.playSound(soundToPlayOn10sTick);
					if(FullScreenCountDownHandlerRef != null)
					{
						FullScreenCountDownHandlerRef.SetStartScale(2f);
						FullScreenCountDownHandlerRef.SetStandardScale(1f);
						FullScreenCountDownHandlerRef.SetEndScale(1f);
						
						FullScreenCountDownHandlerRef.SetStartAlpha(1f);
						FullScreenCountDownHandlerRef.SetEndAlpha(0f);
						FullScreenCountDownHandlerRef.SetStandardAlpha(1f);
						FullScreenCountDownHandlerRef.AnimateCounter(timeLeft.ToString());
					}
					_doSecondTick = false;
				}
				_nextAlphaTime += Time.deltaTime;
				// Subtracting 1 rather than resetting to 0 keeps the leftover frame time, so the
				// ticks stay one second apart.
				if(_nextAlphaTime >= 1)
				{
					_doSecondTick = true;
					_nextAlphaTime -= 1;
				}
				
				timerTextCanvasGroup.alpha = (1 -_nextAlphaTime);
				timerText.transform.localScale = Vector3.one + (Vector3.one * (1-_nextAlphaTime) * .25f);
				
			}
			
			if(FillmageRef != null)
			{
				// With 120 seconds in total, midTime is 30. At 75 seconds left the factor is
				// 1-45/30 = -0.5, which Color.Lerp clamps to 0. The fill therefore stays
				// FullTimeColor until 60 seconds, reaches MidTimeColor at 30 and then shifts
				// toward EndTimeColor.
				float midTime = _totalTime / 4;
				if(timeLeft >= midTime)
					FillmageRef.color = Color.Lerp(FullTimeColor,MidTimeColor,1-(timeLeft-midTime)/midTime);
				else
					FillmageRef.color = Color.Lerp(MidTimeColor,EndTimeColor,1-timeLeft/midTime);
			}
		}
	}
}
