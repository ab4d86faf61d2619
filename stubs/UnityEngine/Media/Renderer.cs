// Stand-in for Unity's Renderer, MeshRenderer, SkinnedMeshRenderer and ParticleSystemRenderer, written from this project's calls.
namespace UnityEngine
{
	// Draws nothing; keeps its materials and property block.
	public class Renderer : Component
	{
		private Material[] sharedMaterialsValue = new Material[0];
		private MaterialPropertyBlock propertyBlock;

		public bool enabled { get; set; } = true;

		// Like Unity, reading material (or materials) gives this renderer its own copy of a
		// material it shares with others, so changing it changes only this renderer.
		public Material material
		{
			get
			{
				if (sharedMaterialsValue.Length == 0 || sharedMaterialsValue[0] == null)
				{
					return null;
				}
				MakeOwnCopy(0);
				return sharedMaterialsValue[0];
			}
			set
			{
				if (sharedMaterialsValue.Length == 0)
				{
					sharedMaterialsValue = new Material[1];
				}
				sharedMaterialsValue[0] = value;
			}
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < sharedMaterialsValue.Length; i++)
				{
					if (sharedMaterialsValue[i] != null)
					{
						MakeOwnCopy(i);
					}
				}
				return (Material[])sharedMaterialsValue.Clone();
			}
			set
			{
				sharedMaterialsValue = value != null ? (Material[])value.Clone() : new Material[0];
			}
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			propertyBlock = properties != null ? new MaterialPropertyBlock(properties) : null;
		}

		private void MakeOwnCopy(int index)
		{
			Material shared = sharedMaterialsValue[index];
			if (ReferenceEquals(shared.instanceOwner, this))
			{
				return;
			}
			Material own = new Material(shared);
			own.name = shared.name + " (Instance)";
			own.instanceOwner = this;
			sharedMaterialsValue[index] = own;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
	}
}
