// Stand-in for Unity's UnityEngine.UI.Graphic and MaskableGraphic, written from this project's calls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	// Base of the drawn UI elements: keeps the colour and material set on it.
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		// What Unity's UI draws with when no material is set.
		private static Material defaultGraphicMaterial;

		private Color colorValue = Color.white;
		private Material materialValue;

		public Color color
		{
			get { return colorValue; }
			set { colorValue = value; }
		}

		// Setting null goes back to the default UI material, as in Unity.
		public virtual Material material
		{
			get
			{
				if (materialValue != null)
				{
					return materialValue;
				}
				if (defaultGraphicMaterial == null)
				{
					defaultGraphicMaterial = new Material();
					defaultGraphicMaterial.name = "Default UI Material";
				}
				return defaultGraphicMaterial;
			}
			set { materialValue = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}
}
