// Stand-in for the Unity engine (not Unity's code): rendering as state only (renderers, materials,
// shaders' property ids, textures, sprites, particles, the camera, the screen and the cursor), written
// from Unity's public documentation. Texture2D.LoadImage decodes through the StbImageSharp package.
using System;
using System.Collections.Generic;
using StbImageSharp;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		public static int PropertyToID(string name)
		{
			if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
			return id;
		}
		/// <summary>
		/// Always returns a new shader with the given name, while Unity's Shader.Find gives null
		/// for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
		readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
		public Shader shader;

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : string.Empty; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			foreach (KeyValuePair<int, Color> p in source.colors) colors[p.Key] = p.Value;
			foreach (KeyValuePair<int, Texture> p in source.textures) textures[p.Key] = p.Value;
		}

		public Color color { get => GetColor(Shader.PropertyToID("_Color")); set => SetColor(Shader.PropertyToID("_Color"), value); }
		public void SetColor(int nameID, Color value) => colors[nameID] = value;
		public Color GetColor(int nameID) => colors.TryGetValue(nameID, out Color c) ? c : Color.white;
		public void SetTexture(int nameID, Texture value) => textures[nameID] = value;
		public Texture GetTexture(int nameID) => textures.TryGetValue(nameID, out Texture t) ? t : null;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		[SerializeField] Material m_Material;
		bool ownMaterial;

		public Material sharedMaterial { get => m_Material; set { m_Material = value; ownMaterial = false; } }

		// the renderer's own copy of the shared material, made at the first use
		public Material material
		{
			get
			{
				if (!ownMaterial && m_Material != null)
					m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
				ownMaterial = true;
				return m_Material;
			}
			set { m_Material = value; ownMaterial = true; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public bool flipX;
		public Color color = Color.white;
	}

	public class SkinnedMeshRenderer : Renderer { }

	public enum TextureFormat { RGBA32, DXT1 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		byte[] pixels;

		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new byte[width * height * 4]; }
		/// <summary>
		/// The format and mipChain arguments are ignored here; Unity creates the texture in the
		/// format asked for, with or without mipmaps.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

		// decodes a PNG or JPEG; the texture takes the image's size
		public bool LoadImage(byte[] data)
		{
			try
			{
				ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
				width = image.Width;
				height = image.Height;
				pixels = image.Data;
				return true;
			}
			catch (Exception) { return false; }
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100;

		Sprite() { } // as in Unity, made only through Create

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
			new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
	}

	public class Avatar : Object { }

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Play and Stop only set isPlaying here; Unity also emits and simulates the particles.
		/// </summary>
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public struct Resolution
	{
		public int width, height;
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 1024×768 screen and a 1920×1080 display that nothing here changes, unlike Unity,
		/// which reports the real window and display.
		/// </summary>
		public static int width = 1024, height = 768;
		// the player keeps the window mode from one run to the next, in PlayerPrefs
		public static bool fullScreen
		{
			get => PlayerPrefs.GetString("Screenmanager Is Fullscreen mode", "0") == "1";
			set => PlayerPrefs.SetString("Screenmanager Is Fullscreen mode", value ? "1" : "0");
		}
		public static Resolution currentResolution = new Resolution { width = 1920, height = 1080 };
	}

	public enum CursorMode { Auto, ForceSoftware }

	public static class Cursor
	{
		public static Texture2D current { get; private set; }
		/// <summary>
		/// Only the texture is kept; Unity also applies the hotspot and the cursor mode.
		/// </summary>
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => current = texture;
	}

	// orthographic: the view is 2 * orthographicSize high and as wide as the screen's aspect makes it
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;

		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		float UnitsPerPixel => 2 * orthographicSize / Screen.height;

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
		}
	}
}
