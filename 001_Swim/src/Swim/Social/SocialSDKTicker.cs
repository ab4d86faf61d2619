using UnityEngine;

namespace Swim.Social
{
	/// <summary>
	/// Ticks the SDK from a frame: SocialSDK.Setup adds it to a kept object, and its Update hands the
	/// frame time to the native side, which delivers its callbacks there, on the main thread.
	/// </summary>
	public class SocialSDKTicker : MonoBehaviour
	{
		private void Update()
		{
			SocialSDK.Instance.Tick(Time.deltaTime);
		}

		private void OnApplicationPause(bool Paused)
		{
			SocialSDK.Instance.OnApplicationPause(Paused);
		}
	}
}
