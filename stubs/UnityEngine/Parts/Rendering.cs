// Stand-in for the Unity engine: rendering records (textures, sprites, materials, renderers); art is blank.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D() { }
		/// <summary>
		/// Only the size is recorded here; a Unity Texture2D also allocates pixel storage.
		/// </summary>
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object
	{
		/// <summary>
		/// Rect, pivot and pixelsPerUnit are ignored here, whereas Unity's sprite keeps them; only
		/// the texture's name is carried over.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
			new Sprite { name = texture != null ? texture.name : "" };
	}

	// Properties are kept by name; color is "_Color", mainTexture is "_MainTex".
	public class Material : Object
	{
		internal int ownerId;
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			textures = new Dictionary<string, Texture>(source.textures);
		}

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public void SetColor(string n, Color c) => colors[n] = c;
		public Color GetColor(string n) => colors.TryGetValue(n, out Color c) ? c : Color.white;
		public void SetTexture(string n, Texture t) => textures[n] = t;
		public Texture GetTexture(string n) => textures.TryGetValue(n, out Texture t) ? t : null;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];
		internal override bool IsEnabled => enabled;

		public Material sharedMaterial
		{
			get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
			set { Material[] a = sharedMaterials.Length == 0 ? new Material[1] : (Material[])sharedMaterials.Clone(); a[0] = value; sharedMaterials = a; }
		}

		// Reading material gives this renderer its own copy (as Unity does), made once.
		public Material material
		{
			get
			{
				Material m = sharedMaterial;
				if (m == null || m.ownerId != GetInstanceID())
				{
					m = m == null ? new Material { name = "Default-Material" } : new Material(m) { name = m.name + " (Instance)" };
					m.ownerId = GetInstanceID();
					sharedMaterial = m;
				}
				return m;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }
}
