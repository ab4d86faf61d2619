/// <summary>
/// One keyed god mode entry; EndTime at or below zero means no expiry.
/// </summary>
public class GodModeTimedElement
{
	public string ElementId;
	public float EndTime;

	public GodModeTimedElement(string elementId, float endTime)
	{
		ElementId = elementId;
		EndTime = endTime;
	}
}
