/*
 * Keeps one persistent AudioManager that plays sound effects and music and feeds volume settings
 * into an AudioMixer. Id-based calls look up SoundSpecs through ListConfig, pick a random clip
 * variant and fetch its AudioSource from the specs. They then set loop and volume and pass the
 * source to playSound(AudioSource, ...), which applies mute and pitch. Sources that are started
 * are tracked in _sounds and _musics so settingsChanged can re-apply mute flags. Every five
 * seconds Update drops tracked sounds that have stopped, and each scene load stops and clears them
 * all. With SoundLogging on, each sound id used is written to files under persistentDataPath.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine.UI;

public class AudioManager : MonoBehaviour
{
    public AudioMixer AudioMixerRef; // mixer reference for setting msx volume

    /// <summary>
    /// Filled by playSound(AudioSource, ...) on every call with no duplicate check. A source played
    /// twice is listed twice until Update or a scene load removes it.
    /// </summary>
    public List<AudioSource> _sounds;
    /// <summary>
    /// Entries are only ever added here; the pruning in Update and OnLevelFinishedLoading touches
    /// _sounds alone.
    /// </summary>
    public List<AudioSource> _musics;

    private static AudioManager instance = null; // singleton instance

    /// <summary>
    /// Time of the last prune of _sounds; Update compares against it so cleanup runs at most once
    /// per five seconds.
    /// </summary>
    private float _cleanUpStamp = 0;

    /// <summary>
    /// Private and false by default. When true, Awake loads the saved id list and each id played
    /// for the first time is appended and written out.
    /// </summary>
    private bool SoundLogging = false;
    private List<string> UsedSoundIds = new List<string>();

    // singleton instance getter
    public static AudioManager Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        // The first manager becomes the instance and survives scene loads. Any later copy destroys
        // its own GameObject.
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);

            _sounds = new List<AudioSource>();
            _musics = new List<AudioSource>();

            _cleanUpStamp = Time.time;

            if (SoundLogging)
            {
                LoadSoundListFromFile();
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        // manage singleton
        if (instance.gameObject == gameObject)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Mute is otherwise set only when a source starts playing, so this pass is what updates
    /// sources that are already playing after a settings change.
    /// </summary>
    public void settingsChanged()
    {
        foreach (AudioSource sound in _sounds)
        {
            if (sound != null)
            {
                sound.mute = !GameData.Instance.isSoundEnabled();
            }
        }

        foreach (AudioSource music in _musics)
        {
            if (music != null)
            {
                music.mute = !GameData.Instance.isMusicEnabled();
            }
        }
    }

    // Using Continous Ids from ListConfig!!!
    public void playMusic(SoundIds id)
    {
        SoundSpecs specs = ListConfig<SoundSpecs, SoundIds>.getSpecs(id);
        // Random.Range with int bounds excludes the upper bound, so every index from 0 to
        // sounds.Length - 1 can be chosen.
        this.playMusic(specs.getSource(specs.sounds[UnityEngine.Random.Range(0, specs.sounds.Length)]));
    }

    public void playMusic(AudioSource music)
    {
        if (music.outputAudioMixerGroup == null)
        {
            Debug.LogWarning("Playing " + music + " which doesn't use AudioMixer");
        }

        // Music still plays while disabled, only muted, so settingsChanged can unmute it later.
        music.mute = !GameData.Instance.isMusicEnabled();
        _musics.Add(music);
        music.Play();
    }

    // Using Continous Ids from ListConfig!!!
    public void playSoundLoop(SoundIds id)
    {
        if (id == SoundIds.SOUND_NONE) return;

        SoundSpecs specs = ListConfig<SoundSpecs, SoundIds>.getSpecs(id);
        // IsLoop true sets loop on the chosen source; stopSoundLoop passes IsLoop true so
        // stopSound clears it again.
        playSound(specs, true);
    }

    public void stopSoundLoop(SoundIds id)
    {
        if (id == SoundIds.SOUND_NONE) return;

        SoundSpecs specs = ListConfig<SoundSpecs, SoundIds>.getSpecs(id);
        stopSound(specs, true);
    }

    // Using Continous Ids from ListConfig!!!
    public void playSound(SoundIds id)
    {
        if (id == SoundIds.SOUND_NONE) return;

        if (SoundLogging)
        {
            // Each id is stored once, and the files are rewritten only when an id appears for the
            // first time.
            if (!UsedSoundIds.Contains(id.ToString()))
            {
                UsedSoundIds.Add(id.ToString());
                SaveSoundListToFile();
            }
        }

        SoundSpecs specs = ListConfig<SoundSpecs, SoundIds>.getSpecs(id);
        playSound(specs);
    }

    public void playSoundAttenuated(SoundIds id, Transform Target, float AttenuationPercentToUse = 0.0f)
    {
        if (id == SoundIds.SOUND_NONE) return;

        if (SoundLogging)
        {
            if (!UsedSoundIds.Contains(id.ToString()))
            {
                UsedSoundIds.Add(id.ToString());
                SaveSoundListToFile();
            }
        }

        // With no target the sound skips attenuation and plays at volume 1.
        if (Target != null)
        {
            float AttPercent;
            // A value of exactly 0 means no override and selects the distance-based percentage.
            if (AttenuationPercentToUse == 0.0f)
            {
                float range = 2.0f;
                float playerRange = 20.0f;
                float minSquared = playerRange * playerRange;
                float clampSquared = range * range;
                float distance = (Target.position - LevelController.Instance.player.transform.position).sqrMagnitude;
                // Squared distance is compared with squared ranges (400 and 4). At 10 units: 400 -
                // 100 = 300, and 300 / 400 = 0.75. At 25 units: 400 - 625 is clamped up to 4,
                // giving 0.01. At 0 units the result is 1.
                AttPercent = Mathf.Clamp(minSquared - distance, clampSquared, minSquared) / minSquared;
            }
            else
                AttPercent = AttenuationPercentToUse;
            
            // The percentage is multiplied by 1.3 on both paths, so 0.75 becomes about 0.975 and
            // an explicit 0.5 becomes 0.65.
            playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(id), false, AttPercent*1.3f);
        }
        else
            playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(id));
    }


    public void playSoundAttenuatedForMulti(SoundIds id, Transform Target, float overrideBaseRangeMin = -1.0f, float overrideBaseRangeMax = -1.0f)
    {
        if (id == SoundIds.SOUND_NONE) return;

        if (SoundLogging)
        {
            if (!UsedSoundIds.Contains(id.ToString()))
            {
                UsedSoundIds.Add(id.ToString());
                SaveSoundListToFile();
            }
        }

        if (Target != null)
        {
            float range = 5.0f;
            float playerRange = 32.0f;
            // Overrides apply only when positive, so the -1 defaults keep ranges 5 and 32.
            // Example: at 16 units, (1024 - 256) / 1024 = 0.75, then × 1.3 ≈ 0.975.
            if(overrideBaseRangeMin > 0.0f)
                range = overrideBaseRangeMin;
            if (overrideBaseRangeMax > 0.0f)
                playerRange = overrideBaseRangeMax;

            float minSquared = playerRange * playerRange;
            float clampSquared = range * range;
            float distance = (Target.position - LevelController.Instance.player.transform.position).sqrMagnitude;
            float actualVol = Mathf.Clamp(minSquared - distance, clampSquared, minSquared) / minSquared;
            playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(id), false, actualVol * 1.3f);
        }
        else
            playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(id));
    }

    /// <summary>
    /// Volume is written on every call, so a default call sets the returned source back to 1 even
    /// if an attenuated call lowered it earlier.
    /// </summary>
    public void playSound(SoundSpecs specs, bool IsLoop = false, float Att= 1.0f)
    {
        AudioSource AudioSourceReference = specs.getSource(specs.sounds[UnityEngine.Random.Range(0, specs.sounds.Length)]);
        if (IsLoop)
        {
            // Loop is only ever set to true here; stopSound with IsLoop true is where it goes back
            // to false.
            AudioSourceReference.loop = true;
        }
        AudioSourceReference.volume = Att;
        this.playSound(AudioSourceReference, specs.Pitch, specs.PitchShiftRangeFrom, specs.PitchShiftRangeTo, specs);
    }

    public void playSound(AudioSource sound, float Pitch = 1.0f, float PitchShiftRangeFrom = 1.0f, float PitchShiftRangeTo = 1.0f, SoundSpecs specs = null)
    {
        if (sound.outputAudioMixerGroup == null)
        {
            Debug.LogWarning("Playing " + sound + " which doesn't use AudioMixer");
        }

        sound.mute = !GameData.Instance.isSoundEnabled();
        _sounds.Add(sound);

        float totalPitch = Pitch;
        // The random factor applies only when a range bound differs from 1. Pitch 1.2 with range
        // 0.9–1.1 yields a value between 1.08 and 1.32.
        if(PitchShiftRangeFrom != 1.0f || PitchShiftRangeTo != 1.0f)
        {
            totalPitch *= UnityEngine.Random.Range(PitchShiftRangeFrom, PitchShiftRangeTo);
        }

        // Pitch is written only when the total differs from 1; otherwise the source keeps the
        // pitch it already has.
        if(totalPitch != 1.0f)
            sound.pitch = totalPitch;

        sound.Play();
    }

    // Using Continous Ids from ListConfig!!!
    public void stopSound(SoundIds id)
    {
        if (id == SoundIds.SOUND_NONE) return;

        SoundSpecs specs = ListConfig<SoundSpecs, SoundIds>.getSpecs(id);
        stopSound(specs);
    }

    public void stopSound(SoundSpecs specs, bool IsLoop = false)
    {
        // Every variant is stopped, since any of them may be the one playing.
        foreach (AudioClip variant in specs.sounds)
        {
        AudioSource AudioSourceReference = specs.getSource(variant);
        if (IsLoop)
        {
            AudioSourceReference.loop = false;
        }
        this.stopSound(AudioSourceReference, specs);
        }
    }

    public void stopSound(AudioSource sound, SoundSpecs specs = null)
    {
        // Tracked sources match when their name contains the given name. When specs is given, only
        // matches that also appear in specs.sources are stopped.
        List<AudioSource> res = _sounds.FindAll(x => x.name.Contains(sound.name));

        if (res.Count > 0)
        {
            foreach (AudioSource source in res)
            {
                if (specs != null)
                {
                    foreach (AudioSource source2 in specs.sources)
                    {
                        if (source == source2)
                        {
                            source.Stop();
                        }
                    }
                }
                else
                {
                    source.Stop();
                }
            }
        }
    }

    //these 2 methods below are used for level end sound ducking
    void OnEnable()
    {
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    //these 2 methods below are used for level end sound ducking
    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        // Walks backwards so RemoveAt doesn't shift unvisited entries. Every entry is removed,
        // playing or not, so _sounds is empty after each scene load while _musics is left as is.
        for (int i = _sounds.Count - 1; i >= 0; i--)
        {
            if(_sounds[i] != null)
            {
                if(_sounds[i].isPlaying)
                {
                    _sounds[i].Stop();
                }
            }

            _sounds.RemoveAt(i);
        }
    }

    private void Start()
    {
        float msx = GameData.Instance.GetMsxVolume();
        // Music maps to a 30 dB range on the mixer's MsxVolume parameter, and effects to a 20 dB
        // range on SfxVolume.
        AudioMixerRef.SetFloat("MsxVolume", FloatToDb(msx,30));

        float sfx = GameData.Instance.GetSfxVolume();
        AudioMixerRef.SetFloat("SfxVolume", FloatToDb(sfx, 20));
    }

    private void Update()
    {
        // regular memory cleanup
        if (Time.time - _cleanUpStamp > 5)
        {
            _cleanUpStamp = Time.time;

            // Destroyed or stopped sources are dropped; looping sources that are still playing
            // stay listed.
            for (int i = _sounds.Count - 1; i >= 0; i--)
            {
                if (_sounds[i] == null || !_sounds[i].isPlaying)
                {
                    _sounds.RemoveAt(i);
                }
            }
        }
    }

    private void SaveSoundListToFile()
    {
        File.WriteAllLines(Application.persistentDataPath + "/SoundsUsed.dat", UsedSoundIds.ToArray());

        if(SoundLogging)
        {
            SaveSoundsAsTxt();
        }
    }

    private void LoadSoundListFromFile()
    {
        if (File.Exists(Application.persistentDataPath + "/SoundsUsed.dat"))
        {
            UsedSoundIds = new List<string>(File.ReadAllLines(Application.persistentDataPath + "/SoundsUsed.dat"));
        }
    }

    private void SaveSoundsAsTxt()
    {
        string filePath = Path.Combine(Application.persistentDataPath, "SoundsUsedList.txt");
        string array = string.Empty;
        
        foreach (string s in UsedSoundIds)
        {
            array += s + "\n";
        }
        
        //add lines
        File.WriteAllText(filePath, array);
    }

    public float FloatToDb(float value, float maxDbRange = 30.0f)
    {
        float db;
        // Linear in dB. With range 30, 1 gives 0 dB and 0.5 gives -15 dB. Values at or below 0.01
        // use an 80 dB span instead, so 0 gives -80 and 0.01 gives -79.2.
        if (value > 0.01)
        {
            db = value * (maxDbRange) - (maxDbRange);
        }
        else
        {
            db = value * 80 - 80;
        }

        return db;
    }

}
