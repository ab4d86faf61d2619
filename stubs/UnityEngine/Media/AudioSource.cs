// Stand-in for Unity's AudioBehaviour and AudioSource, written from this project's calls.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioBehaviour : Behaviour
	{
	}

	// Nothing is heard, but the play state is real: a source plays its clip from Play until
	// Stop, or until the clip's length has passed (in real time, faster with a higher pitch)
	// unless it loops. PlayOneShot plays a clip beside it for that clip's length.
	public sealed class AudioSource : AudioBehaviour
	{
		private float volumeValue = 1f;
		// Play state: a copy made by Instantiate starts silent.
		[NonSerialized] private bool playing;
		[NonSerialized] private float playTime;
		[NonSerialized] private float oneShotRemaining;

		public AudioClip clip { get; set; }

		// Kept between 0 and 1, as in Unity.
		public float volume
		{
			get { return volumeValue; }
			set { volumeValue = Mathf.Clamp01(value); }
		}

		public float pitch { get; set; } = 1f;

		public bool loop { get; set; }

		public bool mute { get; set; }

		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		public bool isPlaying
		{
			get { return playing || oneShotRemaining > 0f; }
		}

		// Restarts the clip from its beginning; without a clip nothing plays.
		public void Play()
		{
			if (clip == null)
			{
				return;
			}
			playing = true;
			playTime = 0f;
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip == null)
			{
				return;
			}
			oneShotRemaining = Math.Max(oneShotRemaining, clip.length / PitchRate());
		}

		public void Stop()
		{
			playing = false;
			playTime = 0f;
			oneShotRemaining = 0f;
		}

		// Advances playback by the frame's real time (audio does not follow Time.timeScale).
		private void Update()
		{
			float step = Time.unscaledDeltaTime;
			if (oneShotRemaining > 0f)
			{
				oneShotRemaining = Math.Max(0f, oneShotRemaining - step);
			}
			if (!playing)
			{
				return;
			}
			float length = clip != null ? clip.length : 0f;
			playTime += step * PitchRate();
			if (playTime >= length)
			{
				if (loop && clip != null)
				{
					playTime = length > 0f ? playTime % length : 0f;
				}
				else
				{
					playing = false;
					playTime = 0f;
				}
			}
		}

		// A pitch of 2 plays twice as fast; a pitch of 0 would never end, so it is kept above 0.
		private float PitchRate()
		{
			return Math.Max(Math.Abs(pitch), 0.01f);
		}
	}
}
