/*
 * Shows a completion panel with a spring scale animation and a victory sound. Hide fades out the
 * non-particle elements, then deactivates the object once the fade's 0.75 seconds have passed.
 * Show can schedule Hide after a delay.
 */
using System.Collections;
using UnityEngine;

public class BaseBuildingTutorialCompleteScreenHandler : MonoBehaviour
{
    public GameObject AllElementsButParticles;

    private void Start()
    {
    }

    public void Show(float AutoHideSeconds = 0.0f)
    {
        Hashtable ScaleArgs = new Hashtable
        {
            { "easeType", iTween.EaseType.spring },
            { "scale", new Vector3(5.5f, 5.5f, 5.5f) },
            { "time", .5f },
            { "islocal", true },
            { "movetopath", false }
        };

        gameObject.SetActive(true);
        gameObject.transform.localScale = new Vector3(1.15f, 1.15f, 1.15f);

        // ScaleFrom runs from the 5.5 scale in the args back to the current scale, so the 1.15 set
        // just above is the final size.
        iTween.ScaleFrom(gameObject, ScaleArgs);

        AudioManager.Instance.playSound(SoundIds.SOUND_VICTORY_PANEL);

        if (AutoHideSeconds > 0.0f)
        {
            Invoke("Hide", AutoHideSeconds);
        }
    }

    public void Hide()
    {
        Hashtable FadeArgs = new Hashtable
        {
            { "easeType", iTween.EaseType.easeInOutSine },
            { "alpha", .0f },
            { "time", .75f }
        };

        iTween.FadeTo(AllElementsButParticles, FadeArgs);

        // Invoke finds methods by their name string, so renaming Hide or HideGameObject silently
        // breaks these delayed calls.
        Invoke("HideGameObject", 0.75f);
    }

    private void HideGameObject()
    {
        gameObject.SetActive(false);
    }
}
