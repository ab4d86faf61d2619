using System;
using UnityEngine;

/// <summary>
/// What an animation event sounds like: a source to play or stop, or else a sound id.
/// </summary>
[Serializable]
public class AnimationEventToSoundMappingElement
{
    public string AnimationEventName = string.Empty;
    public AudioSource AudioSourceToPlay;
    public bool StopInsteadOfPlaying;
    public SoundIds SoundIdToPlay;
    public bool Mute;
}
