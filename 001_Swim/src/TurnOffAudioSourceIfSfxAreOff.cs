/*
 * Enables or disables one AudioSource to match the sound setting. This happens each time the
 * component is enabled and, with ConstantCheck, once per real-time second while it stays enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TurnOffAudioSourceIfSfxAreOff : MonoBehaviour
{
    public AudioSource AudioSourceReference;

    [TooltipAttribute("Will check for sfx state change every second")]
    public bool ConstantCheck;

    private Coroutine SoundCheckCoroutine;

    public void OnEnable()
    {
        // volume in mixer settings for sfx
        this.SettingVolume();

        if(ConstantCheck)
        {
            SoundCheckCoroutine = StartCoroutine(ConstantSoundStateCheck());
        }
    }

    public void OnDisable()
    {
        if(SoundCheckCoroutine != null)
        {
            StopCoroutine(SoundCheckCoroutine);
        }
    }

    public void SettingVolume()
    {
        if (AudioSourceReference != null)
        {
            // The source component itself is turned off rather than muted.
            AudioSourceReference.enabled = GameData.Instance.isSoundEnabled();
        }
    }

    IEnumerator ConstantSoundStateCheck()
    {
        // The loop ends if ConstantCheck is cleared, and OnDisable stops the coroutine as well.
        while(ConstantCheck)
        {
            yield return CoroutineUtils.Realtime.WaitFor1000Ms;
            this.SettingVolume();
        }
    }
}
