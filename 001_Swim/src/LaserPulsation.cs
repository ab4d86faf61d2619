/*
 * Makes a line renderer's width pulse over time and blinks an optional halo in step with the
 * pulse.
 */
using UnityEngine;

public class LaserPulsation : MonoBehaviour 
{	
	public float Speed = 10f;
	public float Size = 0.3f;

	Behaviour halo;
	LineRenderer line;
	float baseLineWidth;
	void Start () 
	{
		halo = (Behaviour) GetComponent("Halo");
		line = GetComponent<LineRenderer>();
		baseLineWidth = line.widthMultiplier;
	}
	
	void Update () 
	{
		// Adding Cos(time) makes the beat uneven, but the sine stays within -1..1. With Size 0.3,
		// the width swings between 0.7 and 1.3 times its base.
		float sinusOfTime = Mathf.Sin((Time.time + Mathf.Cos(Time.time)) * Speed);

		line.widthMultiplier = baseLineWidth * (1 + sinusOfTime * Size);
		if(halo)
		{
			halo.enabled = sinusOfTime > 0;
		}
	}
}
