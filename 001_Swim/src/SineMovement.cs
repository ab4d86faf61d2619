using UnityEngine;

/// <summary>
/// Moves its object back and forth around where it started, by up to MaxPositionOffset, once
/// every SinePeroid seconds; TimeOffset shifts the wave.
/// </summary>
public class SineMovement : MonoBehaviour
{
	public Vector3 MaxPositionOffset;
	public float SinePeroid = 1f;
	public float TimeOffset;

	private Vector3 _start;

	private void Start()
	{
		_start = transform.localPosition;
	}

	private void Update()
	{
		if (SinePeroid <= 0f)
		{
			return;
		}
		float wave = Mathf.Sin((Time.time + TimeOffset) * 2f * Mathf.PI / SinePeroid);
		transform.localPosition = _start + MaxPositionOffset * wave;
	}
}
