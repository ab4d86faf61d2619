// Stand-in for Unity's UnityEngine.UI.Selectable and Button, written from this project's calls.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		private bool interactableValue = true;

		public bool interactable
		{
			get { return interactableValue; }
			set { interactableValue = value; }
		}
	}

	// A host clicks a button with button.onClick.Invoke().
	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		private ButtonClickedEvent onClickValue = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return onClickValue; }
			set { onClickValue = value; }
		}
	}
}
