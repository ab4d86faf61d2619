/*
 * Plays or stops sounds in response to animation events that pass a string parameter. Every
 * SoundEvents entry whose AnimationEventName equals that string takes part. Entries that are null,
 * have an empty name or are muted are skipped.
 */
using UnityEngine;

public class AnimationEventToSoundMapper : MonoBehaviour
{
    public AnimationEventToSoundMappingElement[] SoundEvents;
    GameObject Player;
    public bool ReportUnmappedEvents = false;


    public void SoundAnimationEvent(string param)
    {
        if (Player == null)
            Player = LevelController.Instance.player;

        bool FoundEvent = false;

        for (int i = 0; i < SoundEvents.Length; i++)
        {
            // Matching is exact and case-sensitive, and the loop never breaks. If several entries
            // share a name, all of them fire.
            if (SoundEvents[i] != null && SoundEvents[i].AnimationEventName.Length > 0 && param.Equals(SoundEvents[i].AnimationEventName) && !SoundEvents[i].Mute) // found a matching event, play sound
            {
                // An assigned AudioSourceToPlay takes precedence, and SoundIdToPlay is used only
                // when that source is empty. If both are unset, FoundEvent stays false.
                if (SoundEvents[i].AudioSourceToPlay != null)
                {
                    if (SoundEvents[i].StopInsteadOfPlaying)
                    {
                        SoundEvents[i].AudioSourceToPlay.Stop();
                    }
                    else
                    {
                        SoundEvents[i].AudioSourceToPlay.Play();
                    }

                    FoundEvent = true;
                }
                else if(SoundEvents[i].SoundIdToPlay != SoundIds.SOUND_NONE)
                {
                    AudioManager.Instance.playSound(SoundEvents[i].SoundIdToPlay);
                    FoundEvent = true;
                }
            }
        }

        if (ReportUnmappedEvents && !FoundEvent && param.Length > 0)
        {
        }
    }
}
