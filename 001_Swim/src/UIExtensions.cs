using UnityEngine;

/// <summary>
/// Placing UI over the 3D world: a world point's screen pixels, and moving a UI element or the
/// tutorial hand to screen pixels. The game's UI canvases are screen-space ones, whose positions
/// are screen pixels.
/// </summary>
public static class UIExtensions
{
	/// <summary>
	/// The screen pixels at which worldCamera shows the world position (z is the depth).
	/// </summary>
	public static Vector3 WorldPositionToScreenPixels(this Vector3 worldPosition, Camera worldCamera, Camera uiCamera, RectTransform canvasRect)
	{
		return worldCamera.WorldToScreenPoint(worldPosition);
	}

	public static void MoveToScreenPixelPosition(RectTransform element, Canvas canvas, Vector3 screenPixels)
	{
		element.position = new Vector3(screenPixels.x, screenPixels.y, element.position.z);
	}

	public static void MoveToScreenPixelPosition(this Transform element, Vector3 screenPixels, Camera camera)
	{
		element.position = new Vector3(screenPixels.x, screenPixels.y, element.position.z);
	}
}
