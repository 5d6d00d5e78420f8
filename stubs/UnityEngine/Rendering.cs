// Stand-in for Unity's rendering objects (Camera, Renderer, Material, Shader, RenderTexture, WebCamTexture, Canvas): data only, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object { }

	public class Material : Object
	{
		Dictionary<string, object> properties = new Dictionary<string, object>();

		public Material(Material source) { shader = source.shader; name = source.name; foreach (var p in source.properties) properties[p.Key] = p.Value; }
		internal Material() { }

		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetColor(string name, Color value) { properties[name] = value; }
		public Color GetColor(string name) { return properties.TryGetValue(name, out var v) && v is Color c ? c : Color.white; }
		public void SetTexture(string name, Texture value) { properties[name] = value; }
		public Texture GetTexture(string name) { return properties.TryGetValue(name, out var v) ? v as Texture : null; }
		internal override void CopiedFrom(Object original) { properties = new Dictionary<string, object>(properties); }
	}

	public class Renderer : Component
	{
		[SerializeField] Material[] m_Materials = new Material[0];

		public Material sharedMaterial { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } set { m_Materials = new[] { value }; } }
		public Material material
		{
			get
			{
				if (m_Materials.Length == 0) return null;
				if (!owned.Contains(m_Materials[0])) { m_Materials[0] = Instantiate(m_Materials[0]); owned.Add(m_Materials[0]); }
				return m_Materials[0];
			}
			set { sharedMaterial = value; }
		}
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_Materials.Length; i++)
					if (m_Materials[i] != null && !owned.Contains(m_Materials[i])) { m_Materials[i] = Instantiate(m_Materials[i]); owned.Add(m_Materials[i]); }
				return (Material[])m_Materials.Clone();
			}
			set { m_Materials = (Material[])value.Clone(); }
		}
		[NonSerialized] readonly HashSet<Material> owned = new HashSet<Material>();
	}

	public class MeshRenderer : Renderer { }

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
		public int depth { get; set; }
		public int antiAliasing { get; set; } = 1;
		public RenderTextureFormat format { get; set; }
		public bool generateMips { get; set; } = true;
		public bool useMipMap { get; set; }
		public static RenderTexture active { get; set; }
	}

	public class WebCamTexture : Texture { }

	public class Camera : Behaviour
	{
		public RenderTexture targetTexture;

		/// <summary>
		/// Render draws nothing, so targetTexture is left unchanged; in Unity it renders the
		/// camera's view into the texture.
		/// </summary>
		public void Render() { }
	}

	public class Canvas : Behaviour { }
}
