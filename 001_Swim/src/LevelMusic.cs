/*
 * Plays the planet's calm and combat music as two looping tracks started together and cross-faded
 * by volume. On a boss level combat starts at 1 and calm at 0, otherwise the reverse. While the
 * game runs, combat rises during combat or on boss levels and falls otherwise, and calm always
 * rises to 1. When the game stops, both fade out at 2 per unscaled second, so the fade continues
 * even if timeScale is 0.
 */
using UnityEngine;
using UnityEngine.Audio;

public class LevelMusic : MonoBehaviour
{
    AudioSource combatAudio;
    AudioSource _calmAudio;
    public AudioMixerGroup explorationGroup;
    public AudioMixerGroup combatGroup;

    LevelController _controller;
    bool IsBossLevel;

    // Use this for initialization
    void Start()
    {
        _controller = GetComponent<LevelController>();
        IsBossLevel = GameData.Instance.isBossLevel(GameData.Instance.getSessionLevel());

        AudioClip calm = ListConfig<LevelSpecs,PlanetIds>.getSpecs(GameData.Instance.getSessionPlanet()).calmMusic;
        if(calm)
        {
            // Each track gets its own source on this object and is registered with AudioManager,
            // so the music mute setting applies to it.
            _calmAudio = Utils.add2DAudioSource(gameObject, explorationGroup, calm, true);
            _calmAudio.volume = IsBossLevel ? 0 : 1;
            AudioManager.Instance.playMusic(_calmAudio);
        }

        AudioClip srt = ListConfig<LevelSpecs,PlanetIds>.getSpecs(GameData.Instance.getSessionPlanet()).combatMusic;
        if(srt)
        {
            combatAudio = Utils.add2DAudioSource(gameObject, combatGroup, srt, true);
            combatAudio.volume = IsBossLevel ? 1 : 0;
            AudioManager.Instance.playMusic(combatAudio);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(!_controller.gameRunning)
        {
            if(combatAudio && combatAudio.volume > 0)
            {
                combatAudio.volume -= Time.unscaledDeltaTime * 2;
            }

            if(_calmAudio && _calmAudio.volume > 0)
            {
                _calmAudio.volume -= Time.unscaledDeltaTime * 2;
            }

            return;
        }

        if(combatAudio)
        {
            if(LevelInfo.Instance.isInCombat() || IsBossLevel)
            {
                if(combatAudio.volume < 1)
                {
                    // Rises at 1 per second, reaching full volume from silence in one second.
                    combatAudio.volume += Time.deltaTime;
                }
            }
            else if(combatAudio.volume > 0)
            {
                // Falls at 0.2 per second, so a full combat track takes five seconds to fade out.
                combatAudio.volume -= Time.deltaTime * .2f;
            }
        }

        if(_calmAudio)
        {
            if(_calmAudio.volume < 1)
            {
                // Calm is never lowered while the game runs; on a boss level it climbs from 0 to 1
                // in half a second.
                _calmAudio.volume += Time.deltaTime * 2;
            }
        }
    }
}
