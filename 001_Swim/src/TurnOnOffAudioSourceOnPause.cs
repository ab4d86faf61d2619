/*
 * Holds only settings: a source, a target volume from 0 to 1, and a flag to leave volume unchanged
 * on resume.
 */
using UnityEngine;

public class TurnOnOffAudioSourceOnPause : MonoBehaviour
{
    public AudioSource AudioSourceReference;
    [Range(0,1)]
    public float TargetVolume;
    [Tooltip("For Use with Change Audio Source Volume On Player Distance Script")]
    public bool DoNotChangeVolumeOnResume = false;
}
