using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// A sound effect or jingle: its variants (one is picked at random on each play), the pitch it
/// plays at and the mixer group it goes through.
/// </summary>
[Serializable]
public class SoundSpecs
{
    public AudioClip[] sounds;
    public AudioMixerGroup audioMixerGroup;
    public float Pitch = 1.0f;
    // A random factor between the two multiplies the pitch; 1 and 1 leave it as it is.
    public float PitchShiftRangeFrom = 1.0f;
    public float PitchShiftRangeTo = 1.0f;

    [NonSerialized]
    private List<AudioSource> _sources = new List<AudioSource>();

    /// <summary>
    /// The sources getSource made for this spec's variants.
    /// </summary>
    public IEnumerable<AudioSource> sources
    {
        get
        {
            _sources.RemoveAll(source => source == null);
            return _sources;
        }
    }

    /// <summary>
    /// The one source that plays the given variant: made on first use, on its own object named after
    /// the clip that lives across scene loads, and handed out again afterwards.
    /// </summary>
    public AudioSource getSource(AudioClip clip)
    {
        _sources.RemoveAll(source => source == null);
        foreach (AudioSource source in _sources)
        {
            if (source.clip == clip)
            {
                return source;
            }
        }

        GameObject holder = new GameObject(clip != null ? clip.name : "Sound");
        UnityEngine.Object.DontDestroyOnLoad(holder);
        AudioSource created = holder.AddComponent<AudioSource>();
        created.clip = clip;
        created.outputAudioMixerGroup = audioMixerGroup;
        _sources.Add(created);
        return created;
    }
}
