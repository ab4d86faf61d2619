/*
 * Tests the game's audio by playing sounds through AudioManager and checking the resulting
 * AudioSource state (playing, pitch, loop, volume, mute). Core builds the first scene's audio
 * setup; Specs fetches a sound's config entry and fixes its clip lengths so the time a sound plays
 * is known; PlayerAt places a player for distance-based volume. Tests drive time with
 * TestScene.Run and reach the sources a sound used through its SoundSpecs.sources list, which is
 * empty until the sound is played.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

// The audio jobs on the game's sound list (Resources/Config/Lists/SoundSpecs.json).
public class AudioTests : GameDataTest
{
    // What the first scene holds for audio: the player's data and the audio manager with its mixer.
    static AudioMixer Core()
    {
        new GameObject("GameCore").AddComponent<GameData>();
        AudioManager audio = new GameObject("AudioManager").AddComponent<AudioManager>();
        // The mixer is assigned after AddComponent returns; the settings test runs a frame before
        // it reads the volumes back from the mixer.
        audio.AudioMixerRef = new AudioMixer();
        return audio.AudioMixerRef;
    }

    static SoundSpecs Specs(SoundIds id, float clipLength)
    {
        SoundSpecs specs = ListConfig<SoundSpecs, SoundIds>.getSpecs(id);
        // Every variant of the sound gets the same length, so with 1 s clips a 1.1 s run outlasts
        // each one-shot.
        foreach (AudioClip clip in specs.sounds) clip.length = clipLength;
        return specs;
    }

    // A level whose player stands at the given place (its Start, which builds the level, is left out).
    static void PlayerAt(Vector3 position)
    {
        GameObject level = new GameObject("Level");
        // The object is inactive while the controller is added and filled in, so Unity defers its
        // Awake until SetActive(true), after player and gameRunning are set; disabling the
        // controller keeps Start from running.
        level.SetActive(false);
        LevelController controller = level.AddComponent<LevelController>();
        controller.enabled = false;
        controller.player = new GameObject("Player");
        controller.player.transform.position = position;
        controller.gameRunning = true;
        level.SetActive(true);
    }

    static AudioSource Source(string name, float clipLength)
    {
        AudioSource source = new GameObject(name).AddComponent<AudioSource>();
        source.clip = new AudioClip { length = clipLength };
        return source;
    }

    [Fact]
    public void SoundEffectPlaysItsVariantsAtAShiftedPitchLoopsUntilStoppedAndFadesWithDistance()
    {
        Core();
        // A fixed seed makes the variant picks and pitch shifts repeat on every run, so 20 plays
        // reach all three explosion variants.
        UnityEngine.Random.InitState(7);
        SoundSpecs explosion = Specs(SoundIds.SOUND_EXPLOSION, 1f);
        for (int i = 0; i < 20; i++) AudioManager.Instance.playSound(SoundIds.SOUND_EXPLOSION);
        AudioSource[] variants = explosion.sources.ToArray();
        Assert.Equal(3, variants.Length);
        Assert.All(variants, s => { Assert.True(s.isPlaying); Assert.InRange(s.pitch, 0.9f, 1.1f); });
        // 1.1 s is longer than the 1 s clips, so every one-shot variant has ended.
        TestScene.Run(1.1f);
        Assert.All(variants, s => Assert.False(s.isPlaying));

        SoundSpecs loopSpecs = Specs(SoundIds.SOUND_EXP_LOOP, 1f);
        AudioManager.Instance.playSoundLoop(SoundIds.SOUND_EXP_LOOP);
        AudioSource loop = loopSpecs.sources.Single();
        // The loop outlives its 1 s clip three times over; stopping it must also clear the
        // source's loop flag.
        TestScene.Run(3f);
        Assert.True(loop.isPlaying);
        AudioManager.Instance.stopSoundLoop(SoundIds.SOUND_EXP_LOOP);
        Assert.False(loop.isPlaying);
        Assert.False(loop.loop);
        // Stopping a looping sound stops whichever of its variants is playing.
        for (int i = 0; i < 5; i++)
        {
            // Passing true plays a random variant as a loop, so the stop must find whichever
            // variant was chosen; five rounds try several picks.
            AudioManager.Instance.playSound(explosion, true);
            AudioManager.Instance.stopSound(explosion, true);
            Assert.All(explosion.sources, s => Assert.False(s.isPlaying));
        }

        PlayerAt(Vector3.zero);
        Transform target = new GameObject("Target").transform;
        target.position = new Vector3(10f, 0f, 0f);
        // The player is at the origin: at 10 units the expected volume is 0.75 × 1.3, at 30 units
        // 0.01 × 1.3; the same source is reused, so the second call overwrites its volume.
        AudioManager.Instance.playSoundAttenuated(SoundIds.SOUND_LEVEL_UP, target);
        AudioSource levelUp = ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_LEVEL_UP).sources.Single();
        Assert.Equal(0.75f * 1.3f, levelUp.volume, 3);
        target.position = new Vector3(30f, 0f, 0f);
        AudioManager.Instance.playSoundAttenuated(SoundIds.SOUND_LEVEL_UP, target);
        Assert.Equal(0.01f * 1.3f, levelUp.volume, 3);
    }

    [Fact]
    public void MusicAndJinglesPlayAndPlayMusicFadesInAfterItsDelay()
    {
        Core();
        AudioManager.Instance.playMusic(SoundIds.MUSIC_VICTORY_JINGLE);
        AudioSource jingle = ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.MUSIC_VICTORY_JINGLE).sources.Single();
        Assert.True(jingle.isPlaying);
        Assert.False(jingle.mute);

        AudioClip theme = new AudioClip { length = 60f };
        // PlayMusic makes its own source, found below by its clip; with a 1 s delay it is not yet
        // playing at 0.5 s but already set to loop.
        PlayMusic levelMusic = new GameObject("LevelMusic").AddComponent<PlayMusic>();
        levelMusic.music = theme;
        levelMusic.delay = 1f;
        levelMusic.fadeIn = true;
        TestScene.Run(0.5f);
        AudioSource source = Object.FindObjectsOfType<AudioSource>().Single(s => s.clip == theme);
        Assert.False(source.isPlaying);
        Assert.True(source.loop);
        TestScene.Run(0.6f);
        Assert.True(source.isPlaying);
        // At 1.1 s the fade has just begun, so the volume is still at most 0.5; by 2.6 s it has
        // reached 1.
        Assert.InRange(source.volume, 0f, 0.5f);
        TestScene.Run(1.5f);
        Assert.Equal(1f, source.volume);
    }

    [Fact]
    public void PlayersSoundSettingsReachTheMixerThePlayingSourcesAndSfxOnlySources()
    {
        Directory.CreateDirectory(SaveFolder);
        // The save is written before Core so GameData loads these settings; music 0.5 is expected
        // to reach the mixer as -15 dB and sfx 0 as -80 dB.
        File.WriteAllText(Path.Combine(SaveFolder, "playerdata.json"), JsonUtility.ToJson(new PlayerData { musicVolume = 0.5f, sfxVolume = 0f }));
        AudioMixer mixer = Core();
        TestScene.Run(0.05f);
        float db;
        Assert.True(mixer.GetFloat("MsxVolume", out db));
        Assert.Equal(-15f, db, 3);
        Assert.True(mixer.GetFloat("SfxVolume", out db));
        Assert.Equal(-80f, db, 3);

        AudioManager.Instance.playSound(SoundIds.SOUND_CRYSTALS_PICKUP);
        AudioManager.Instance.playMusic(SoundIds.MUSIC_FAIL_JINGLE);
        AudioSource sfx = ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_CRYSTALS_PICKUP).sources.Single();
        AudioSource music = ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.MUSIC_FAIL_JINGLE).sources.Single();
        AudioSource ambient = Source("Ambient", 10f);
        // Inactive while the component is added, so its fields are set before Awake runs on
        // activation.
        ambient.gameObject.SetActive(false);
        TurnOffAudioSourceIfSfxAreOff sfxOnly = ambient.gameObject.AddComponent<TurnOffAudioSourceIfSfxAreOff>();
        sfxOnly.AudioSourceReference = ambient;
        sfxOnly.ConstantCheck = true;
        ambient.gameObject.SetActive(true);

        // With the first flag false, effect sources mute and music does not; the second call
        // reverses both.
        GameData.Instance.setSoundOptions(false, true);
        Assert.True(sfx.mute);
        Assert.False(music.mute);
        // The constant check disables the ambient source within the 1.1 s run rather than at once.
        TestScene.Run(1.1f);
        Assert.False(ambient.enabled);

        GameData.Instance.setSoundOptions(true, false);
        Assert.False(sfx.mute);
        Assert.True(music.mute);
        TestScene.Run(1.1f);
        Assert.True(ambient.enabled);
    }

    [Fact]
    public void ObjectHelpersPlayOnTapOnAnimationEventsAndFollowThePlayersDistance()
    {
        Core();
        PlayerAt(Vector3.zero);

        ButtonSound button = new GameObject("Button").AddComponent<ButtonSound>();
        button.sound = SoundIds.SOUND_BUTTONS;
        button.playSound();
        Assert.True(Specs(SoundIds.SOUND_BUTTONS, 1f).sources.Single().isPlaying);

        AudioSource engine = Source("Robot", 10f);
        AnimationEventToSoundMapper mapper = engine.gameObject.AddComponent<AnimationEventToSoundMapper>();
        // All three start entries fire on one event; the muted entry starts no source, so that
        // sound's source list stays empty.
        mapper.SoundEvents = new[]
        {
            new AnimationEventToSoundMappingElement { AnimationEventName = "start", AudioSourceToPlay = engine },
            new AnimationEventToSoundMappingElement { AnimationEventName = "start", SoundIdToPlay = SoundIds.SOUND_LEVEL_UP },
            new AnimationEventToSoundMappingElement { AnimationEventName = "start", SoundIdToPlay = SoundIds.SOUND_CRYSTALS_PICKUP, Mute = true },
            new AnimationEventToSoundMappingElement { AnimationEventName = "halt", AudioSourceToPlay = engine, StopInsteadOfPlaying = true },
        };
        SoundSpecs levelUp = Specs(SoundIds.SOUND_LEVEL_UP, 1f);
        mapper.SoundAnimationEvent("start");
        Assert.True(engine.isPlaying);
        Assert.True(levelUp.sources.Single().isPlaying);
        Assert.Empty(ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_CRYSTALS_PICKUP).sources);
        mapper.SoundAnimationEvent("halt");
        Assert.False(engine.isPlaying);

        AudioSource hum = Source("Hum", 100f);
        hum.transform.position = new Vector3(4f, 0f, 0f);
        hum.volume = 0f;
        ChangeAudioSourceVolumeOnPlayerDistance byDistance = hum.gameObject.AddComponent<ChangeAudioSourceVolumeOnPlayerDistance>();
        byDistance.AudioSourceToAlterVolume = hum;
        byDistance.ParentTransform = hum.transform;
        hum.Play();
        // Starting from volume 0, ten seconds of frames move the hum, 4 units from the player, to
        // about 0.6.
        TestScene.Run(10f, 0.1f);
        Assert.Equal(0.6f, hum.volume, 2);
        GameData.Instance.setSoundOptions(false, true);
        // After effects are switched off, a single 0.1 s frame drops the volume to 0.
        TestScene.Run(0.1f);
        Assert.Equal(0f, hum.volume);
    }
}
