/*
 * Each time the object is enabled, it snaps its scale to one and tweens in from 1.5×, ignoring
 * time scale so it still animates while paused.
 */
using UnityEngine;

public class ScaleAnimOnEnable : MonoBehaviour 
{
	protected virtual void OnEnable()
	{
        transform.localScale = Vector3.one;
        iTween.Stop(gameObject, "scale");
        iTween.ScaleFrom( gameObject, iTween.Hash( "easeType", iTween.EaseType.easeOutBack,
			"scale", new Vector3( 1.5f, 1.5f, 1.5f ), "time", 0.3f, "islocal", true, "movetopath", false, 
			"ignoretimescale", true, "delay", 0.02f ) );
	}
}
