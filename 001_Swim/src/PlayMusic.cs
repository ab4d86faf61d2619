/*
 * Plays one looping music clip through AudioManager. Playback can wait for a real-time delay, and
 * an iTween value tween can fade the volume linearly in.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Audio;

public class PlayMusic : MonoBehaviour
{
    public AudioClip music;
    public AudioMixerGroup group;
    public float delay = 0;
    public bool fadeIn = false;

    AudioSource _source;
    Hashtable _volumeArgs = new Hashtable();

    void Start()
    {
        // iTween interpolates from 0 to 1 and passes each value to volumeChanged on this object.
        _volumeArgs.Add("easeType", iTween.EaseType.linear);
        _volumeArgs.Add("from", 0f);
        _volumeArgs.Add("to", 1f);
        _volumeArgs.Add("onupdate", "volumeChanged");

        if(music)
        {
            // The source is created on a new, separate GameObject, not on this one.
            _source = Utils.add2DAudioSource(new GameObject(), group, music, true);

            if(delay <= 0)
            {
                playMusic();
            }
            else
            {
                StartCoroutine(delayedPlay());
            }
        }
    }

    void volumeChanged(float volume)
    {
        _source.volume = volume;
    }

    void playMusic()
    {
        if(fadeIn)
        {
            _source.volume = 0;
            iTween.ValueTo(gameObject, _volumeArgs);
        }

        AudioManager.Instance.playMusic(_source);
    }

    IEnumerator delayedPlay()
    {
        // Uses real time, so Time.timeScale does not stretch the delay.
        yield return new WaitForSecondsRealtime(delay);
        playMusic();
    }
}
