// Stand-in for Unity's UnityEngine.EventSystems UIBehaviour and BaseRaycaster, written from this project's calls.
namespace UnityEngine.EventSystems
{
	// Base of every UI component.
	public abstract class UIBehaviour : MonoBehaviour
	{
	}

	// Base of the components that find UI objects under a pointer.
	public abstract class BaseRaycaster : UIBehaviour
	{
	}
}
