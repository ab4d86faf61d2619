// Stand-in for Unity's UnityEngine.EventSystems event data (AbstractEventData, BaseEventData, PointerEventData), written from this project's calls.
namespace UnityEngine.EventSystems
{
	public abstract class AbstractEventData
	{
	}

	public class BaseEventData : AbstractEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	// What a host hands to IDragHandler etc. to play a drag: the pointer's screen position.
	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public Vector2 position { get; set; }
	}
}
