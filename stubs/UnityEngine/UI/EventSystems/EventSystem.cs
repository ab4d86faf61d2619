// Stand-in for Unity's UnityEngine.EventSystems.EventSystem, written from this project's calls.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	// The scene's input dispatcher. The stand-in draws nothing and has no pointer over any UI,
	// so input reaches the game world; a host drives UI through the components themselves
	// (e.g. button.onClick.Invoke()).
	public class EventSystem : UIBehaviour
	{
		// Enabled event systems, most recently enabled last; the last one is the current one.
		private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

		private static EventSystem currentSystem;

		public static EventSystem current
		{
			get
			{
				// A destroyed system compares equal to null.
				return currentSystem != null ? currentSystem : null;
			}
			set
			{
				currentSystem = value;
			}
		}

		protected virtual void OnEnable()
		{
			enabledSystems.Remove(this);
			enabledSystems.Add(this);
			currentSystem = this;
		}

		protected virtual void OnDisable()
		{
			enabledSystems.Remove(this);
			if (currentSystem == this)
			{
				enabledSystems.RemoveAll(s => s == null);
				currentSystem = enabledSystems.Count > 0 ? enabledSystems[enabledSystems.Count - 1] : null;
			}
		}

		// How far (in pixels) a pointer moves before a press becomes a drag; Unity's default is 10.
		public int pixelDragThreshold { get; set; } = 10;

		// No UI is drawn, so no pointer is ever over a UI object.
		public bool IsPointerOverGameObject()
		{
			return false;
		}

		public bool IsPointerOverGameObject(int pointerId)
		{
			return false;
		}
	}
}
