using UnityEngine;

/// <summary>
/// The 3D skill preview of the daily reward claim tile: the preview and the camera that renders
/// it into the tile's raw image.
/// </summary>
public class Skills3DPreviewManager : MonoBehaviour
{
    public Skills3DPreview Skills3DPreview;
    public Camera myCamera;
}
