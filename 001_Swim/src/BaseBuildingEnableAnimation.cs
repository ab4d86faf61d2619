/*
 * Plays a short spring-eased scale-in each time the object is enabled.
 */
using UnityEngine;

//----------------------------------------
// Animate GameObject on enable
//----------------------------------------

public class BaseBuildingEnableAnimation : MonoBehaviour {

    [Tooltip("If null, whole GameObject will be Animated")]
    public GameObject ObjectToAnimate;

    void OnEnable() {
        // Resets this object's own scale, not ObjectToAnimate's, before the tween starts.
        transform.localScale = Vector3.one;
        GameObject TempObject = this.gameObject;
        if (ObjectToAnimate != null) {
            TempObject = ObjectToAnimate;
        }
        // ScaleFrom jumps to a local scale of 2.5 and springs back to the prior scale over 0.25
        // seconds.
        iTween.ScaleFrom(
            TempObject, 
            iTween.Hash(
                "easeType", iTween.EaseType.spring,
                "scale", new Vector3(2.5f, 2.5f, 2.5f),
                "time", 0.25f,
                "islocal", true,
                "movetopath", false));
    }
}
