/*
 * Activates a randomly chosen lava splash effect after each random wait. Random.Range with
 * integers excludes its maximum, so minDelay 2 and maxDelay 5 give waits of 2, 3 or 4 seconds.
 */
using UnityEngine;

public class VFX_lavaSplashGenerator : MonoBehaviour {
	[SerializeField]
	ParticleSystem[] lavaSplashEffect;
	[SerializeField,Range(1,25)]
	int minDelay;
	[SerializeField,Range(1,25)]
	int maxDelay;
	int timeToWait;
	float timeStamp;
	// Use this for initialization
	void Start () {
		timeStamp = Time.time;
		timeToWait = UnityEngine.Random.Range (minDelay, maxDelay);
	}
	
	// Update is called once per frame
	void Update () {
		if (Time.time - timeStamp > timeToWait) {
			timeStamp = Time.time;
			timeToWait = UnityEngine.Random.Range (minDelay, maxDelay);
			int randomIndex = UnityEngine.Random.Range (0, lavaSplashEffect.Length);
			lavaSplashEffect [randomIndex].gameObject.SetActive (true);
		}
	}
}
