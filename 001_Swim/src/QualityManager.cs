using UnityEngine;

/// <summary>
/// The graphics quality chosen for the device; render textures are smaller at QUALITY_LOW.
/// </summary>
public static class QualityManager
{
	private static QualityMode _selectedQuality = QualityMode.QUALITY_HIGH;

	public static QualityMode GetSelectedQuality()
	{
		return _selectedQuality;
	}

	public static void SetSelectedQuality(QualityMode quality)
	{
		_selectedQuality = quality;
	}
}
