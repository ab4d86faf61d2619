using UnityEngine;

/// <summary>
/// The game camera: follows a point at a zoom and shakes on impacts. It keeps what is set on it;
/// nothing is drawn.
/// </summary>
public class CameraFollow : MonoBehaviour
{
    public Vector3 lookAtPosition;
    public float zoom;
    public float shakeTime;
    public float shakeStrength;
    public Vector3 shakeSource;

    public void setLookAtPosition(Vector3 position)
    {
        lookAtPosition = position;
    }

    public void setCameraZoom(float cameraZoom)
    {
        zoom = cameraZoom;
    }

    public void shake(float time, float strength, Vector3 source)
    {
        shakeTime = time;
        shakeStrength = strength;
        shakeSource = source;
    }

    /// <summary>Cuts the shake off delay seconds after it began (0: now).</summary>
    public void stopShake(float delay)
    {
        shakeTime = Mathf.Min(shakeTime, delay);
    }

    /// <summary>A shake with no source: it comes from where the camera looks.</summary>
    public void shake(float time, float strength)
    {
        shake(time, strength, lookAtPosition);
    }
}
