/*
 * Each frame while the source plays and the level runs, eases its volume toward a target that
 * falls off linearly with distance from the player. When sound is disabled it forces the volume to
 * 0.
 */
using UnityEngine;

public class ChangeAudioSourceVolumeOnPlayerDistance : MonoBehaviour
{
    public AudioSource AudioSourceToAlterVolume;
    public Transform ParentTransform;
    public float VolumeRangeMin = 0;
    public float VolumeRangeMax = 10.0f;

    // Update is called once per frame
    void Update()
    {
        if (AudioSourceToAlterVolume != null && AudioSourceToAlterVolume.isPlaying && LevelController.Instance.gameRunning)
        {
            float distanceFromPlayer = Vector3.Distance(ParentTransform.position, LevelController.Instance.player.transform.position);
            if (!GameData.Instance.isSoundEnabled())
            {
                AudioSourceToAlterVolume.volume = 0.0f;
            }
            else
            {
                // Target = clamp(Max - distance, Min, Max) / Max, so with Max 10 and Min 0 a
                // distance of 4 gives 0.6. Lerp by deltaTime covers only part of the gap each
                // frame.
                AudioSourceToAlterVolume.volume = Mathf.Lerp(AudioSourceToAlterVolume.volume, (Mathf.Clamp(VolumeRangeMax - distanceFromPlayer, VolumeRangeMin, VolumeRangeMax) / VolumeRangeMax), Time.deltaTime);
            }
        }
    }
}
