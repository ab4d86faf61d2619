// Stand-in for Unity's Material and MaterialPropertyBlock, written from this project's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Keeps the shader properties set on it (by Shader.PropertyToID id); nothing is drawn.
	// A property exists once a value has been set for it.
	public class Material : Object
	{
		private Dictionary<int, Color> colors = new Dictionary<int, Color>();
		private Dictionary<int, float> floats = new Dictionary<int, float>();
		private Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
		private Dictionary<int, Texture> textures = new Dictionary<int, Texture>();

		// The renderer this material is the per-renderer copy of (see Renderer.material), or null.
		[NonSerialized] internal Renderer instanceOwner;

		public Material()
		{
		}

		// A copy with the same name and properties.
		public Material(Material source)
		{
			name = source.name;
			renderQueue = source.renderQueue;
			colors = new Dictionary<int, Color>(source.colors);
			floats = new Dictionary<int, float>(source.floats);
			vectors = new Dictionary<int, Vector4>(source.vectors);
			textures = new Dictionary<int, Texture>(source.textures);
		}

		// The "_Color" property.
		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public int renderQueue { get; set; } = -1;

		public bool HasProperty(string name)
		{
			int id = Shader.PropertyToID(name);
			return colors.ContainsKey(id) || floats.ContainsKey(id) || vectors.ContainsKey(id) || textures.ContainsKey(id);
		}

		public void SetColor(string name, Color value)
		{
			colors[Shader.PropertyToID(name)] = value;
		}

		// An unset colour reads as all zero.
		public Color GetColor(string name)
		{
			Color value;
			return colors.TryGetValue(Shader.PropertyToID(name), out value) ? value : new Color(0f, 0f, 0f, 0f);
		}

		public void SetFloat(string name, float value)
		{
			floats[Shader.PropertyToID(name)] = value;
		}

		public void SetVector(string name, Vector4 value)
		{
			vectors[Shader.PropertyToID(name)] = value;
		}

		public void SetTexture(string name, Texture value)
		{
			textures[Shader.PropertyToID(name)] = value;
		}
	}

	// Per-renderer property overrides, copied into the renderer by SetPropertyBlock.
	public sealed class MaterialPropertyBlock
	{
		private Dictionary<int, Color> colors = new Dictionary<int, Color>();

		public MaterialPropertyBlock()
		{
		}

		internal MaterialPropertyBlock(MaterialPropertyBlock source)
		{
			colors = new Dictionary<int, Color>(source.colors);
		}

		public void SetColor(int nameID, Color value)
		{
			colors[nameID] = value;
		}
	}
}
