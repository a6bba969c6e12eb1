// Stand-in for Unity's rendering: cameras (orthographic maths), sprite renderers, sprites, textures, particle systems, shader globals, the cursor and gizmos; state only, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>An orthographic camera looking along +z from its position; its rotation is ignored.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f, nearClipPlane = 0.3f;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public Rect rect = new Rect(0, 0, 1, 1);

		public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
		public int pixelWidth => (int)pixelRect.width;
		public int pixelHeight => (int)pixelRect.height;
		public float aspect => pixelWidth / (float)pixelHeight;

		/// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera main => World.Active<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
		public static Camera[] allCameras => World.Active<Camera>().Where(c => c.enabled).ToArray();
		public static int allCamerasCount => allCameras.Length;

		float UnitsPerPixel => 2f * orthographicSize / pixelRect.height;

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector2 m = pixelRect.center; Vector3 c = transform.position; float k = UnitsPerPixel;
			return new Vector3(c.x + (p.x - m.x) * k, c.y + (p.y - m.y) * k, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector2 m = pixelRect.center; Vector3 c = transform.position; float k = UnitsPerPixel;
			return new Vector3(m.x + (w.x - c.x) / k, m.y + (w.y - c.y) / k, w.z - c.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 s = WorldToScreenPoint(w); Rect r = pixelRect;
			return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z);
		}
		/// <summary>A ray from the screen point at the camera's z, along +z.</summary>
		public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), Vector3.forward);
	}

	public struct Bounds
	{
		public Vector3 center, extents;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size / 2; }
		public Vector3 size => extents * 2;
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;
		public void Encapsulate(Vector3 p)
		{
			Vector3 a = min, b = max;
			a = new Vector3(Mathf.Min(a.x, p.x), Mathf.Min(a.y, p.y), Mathf.Min(a.z, p.z));
			b = new Vector3(Mathf.Max(b.x, p.x), Mathf.Max(b.y, p.y), Mathf.Max(b.z, p.z));
			center = (a + b) / 2; extents = (b - a) / 2;
		}
		public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }
	}

	public class Texture2D : Object
	{
		public int width { get; }
		public int height { get; }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	/// <summary>A sprite: a rect of pixels, a pivot in pixels and pixels per unit.</summary>
	public class Sprite : Object
	{
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		/// <summary>Local bounds around the pivot, in units.</summary>
		public Bounds bounds => new Bounds(new Vector3(rect.width / 2 - pivot.x, rect.height / 2 - pivot.y) / pixelsPerUnit, new Vector3(rect.width, rect.height) / pixelsPerUnit);
		/// <summary>The pivot is given normalized (0..1 of the rect), as in Unity.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
			new Sprite { rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public bool flipX;
		public Color color = Color.white;
		/// <summary>World bounds of the sprite's four corners through the transform (position, rotation, lossy scale).</summary>
		public override Bounds bounds
		{
			get
			{
				if (!sprite) return base.bounds;
				Vector3 a = sprite.bounds.min, b = sprite.bounds.max;
				var r = new Bounds(transform.TransformPoint(a), Vector3.zero);
				r.Encapsulate(transform.TransformPoint(b));
				r.Encapsulate(transform.TransformPoint(new Vector3(a.x, b.y)));
				r.Encapsulate(transform.TransformPoint(new Vector3(b.x, a.y)));
				return r;
			}
		}
	}

	/// <summary>Holds its particles: the ones emitted and the ones set; they don't move or age by themselves.</summary>
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position, velocity;
			public float size, angularVelocity, startLifetime, lifetime;
			public Color color;
			public uint randomSeed;
		}

		Particle[] particles = new Particle[0];
		public Color startColor = Color.white;
		public bool isPaused { get; private set; }

		public void Pause() => isPaused = true;
		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color color) =>
			particles = particles.Append(new Particle { position = position, velocity = velocity, size = size, startLifetime = lifetime, lifetime = lifetime, color = color }).ToArray();
		public void SetParticles(Particle[] ps, int size) => particles = ps.Take(size).ToArray();
		public int GetParticles(Particle[] ps)
		{
			int n = Math.Min(ps.Length, particles.Length);
			Array.Copy(particles, ps, n);
			return n;
		}
	}

	public static class Shader
	{
		static readonly Dictionary<string, float> globals = new Dictionary<string, float>();
		static Shader() { World.Reset += globals.Clear; }
		public static void SetGlobalFloat(string name, float value) => globals[name] = value;
		public static float GetGlobalFloat(string name) => globals.TryGetValue(name, out float v) ? v : 0f;
	}

	public enum CursorMode { Auto, ForceSoftware }

	public static class Cursor
	{
		/// <summary>The texture last set (null: the system cursor). Not Unity API: for the host and tests.</summary>
		public static Texture2D current { get; private set; }
		static Cursor() { World.Reset += () => current = null; }
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => current = texture;
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
