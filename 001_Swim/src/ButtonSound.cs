/*
 * Plays the configured sound through AudioManager, skipping SOUND_NONE or a missing manager.
 */
using UnityEngine;

public class ButtonSound : MonoBehaviour
{
    public SoundIds sound;

    public void playSound()
    {
        if(sound != SoundIds.SOUND_NONE && AudioManager.Instance)
            AudioManager.Instance.playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(sound));
    }
}
