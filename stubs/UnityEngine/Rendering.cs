// Stand-in for Unity's rendering types as data holders (no renderer draws): Shader, Material, Texture2D, Sprite,
// Mesh, Renderer and its kinds, Camera, ParticleSystem, Animator, AnimationCurve.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		/// <summary>
		/// An unknown name creates and caches a new shader here, where Unity returns null for a
		/// shader it cannot find.
		/// </summary>
		public static Shader Find(string name) {
			lock (shaders) { Shader s; if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader { name = name }; return s; }
		}
		public static int PropertyToID(string name) {
			lock (ids) { int id; if (!ids.TryGetValue(name, out id)) ids[name] = id = ids.Count + 1; return id; }
		}
	}

	public class Material : Object
	{
		readonly Dictionary<int, object> props = new Dictionary<int, object>();
		readonly Shader shader;
		public Texture mainTexture { get; set; }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) {
			shader = source.shader; mainTexture = source.mainTexture; name = source.name;
			foreach (var kv in source.props) props[kv.Key] = kv.Value;
		}
		public void SetFloat(int id, float v) { props[id] = v; }
		public void SetInt(string name, int v) { props[Shader.PropertyToID(name)] = v; }
		public void SetVector(int id, Vector4 v) { props[id] = v; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		Color32[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color32[width * height]; }
		public Color32[] GetPixels32() { return (Color32[]) pixels.Clone(); }
		public void SetPixels32(Color32[] colors) { pixels = (Color32[]) colors.Clone(); }
		/// <summary>
		/// This does nothing: pixels stay in the array and nothing is uploaded to a GPU.
		/// </summary>
		public void Apply(bool updateMipmaps) { }
	}

	public sealed class Sprite : Object
	{
		public Rect rect { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Bounds bounds { get; private set; }
		public Vector2[] vertices { get; private set; }
		public Vector2[] uv { get; private set; }
		public ushort[] triangles { get; private set; }

		// A quad over rect, pivot relative to the rect (0..1), sized in world units by pixelsPerUnit.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) {
			float w = rect.width / pixelsPerUnit, h = rect.height / pixelsPerUnit, x0 = -pivot.x * w, y0 = -pivot.y * h;
			float tw = texture != null && texture.width > 0 ? texture.width : rect.width, th = texture != null && texture.height > 0 ? texture.height : rect.height;
			return new Sprite {
				rect = rect, pixelsPerUnit = pixelsPerUnit,
				bounds = new Bounds(new Vector3(x0 + w / 2, y0 + h / 2, 0), new Vector3(w, h, 0)),
				vertices = new[] { new Vector2(x0, y0 + h), new Vector2(x0 + w, y0 + h), new Vector2(x0 + w, y0), new Vector2(x0, y0) },
				uv = new[] { new Vector2(rect.xMin / tw, rect.yMax / th), new Vector2(rect.xMax / tw, rect.yMax / th), new Vector2(rect.xMax / tw, rect.yMin / th), new Vector2(rect.xMin / tw, rect.yMin / th) },
				triangles = new ushort[] { 0, 1, 2, 2, 3, 0 },
			};
		}
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; }
		public Vector2[] uv2 { get; set; }
		public Color[] colors { get; set; }
		public Color32[] colors32 { get; set; }
		public int vertexCount { get { return vertices.Length; } }
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = uv2 = null; colors = null; colors32 = null; }
		public void RecalculateNormals() { } // normals matter to a renderer only
	}

	public class Renderer : Component
	{
		[SerializeField] bool _enabled = true;
		[SerializeField] Material _material;
		bool instanced;
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		public Material sharedMaterial { get { return _material; } set { _material = value; instanced = false; } }
		// Like Unity, the first read of material gives this renderer its own copy.
		public Material material {
			get { if (!instanced && _material != null) { _material = new Material(_material); instanced = true; } return _material; }
			set { _material = value; instanced = true; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		[field: SerializeField] public Sprite sprite { get; set; }
		[field: SerializeField] public Color color { get; set; } = Color.white;
	}
	public class MeshRenderer : Renderer { }
	public class TrailRenderer : Renderer
	{
		[field: SerializeField] public float startWidth { get; set; } = 1;
		[field: SerializeField] public float endWidth { get; set; } = 1;
	}
	public sealed class MeshFilter : Component
	{
		[SerializeField] Mesh _mesh;
		/// <summary>
		/// The getter returns the stored mesh itself, and creates an empty one when none is set,
		/// where Unity's mesh getter hands out an instanced copy of the shared mesh.
		/// </summary>
		public Mesh mesh { get { return _mesh ?? (_mesh = new Mesh()); } set { _mesh = value; } }
	}

	public enum TransparencySortMode { Default = 0, Orthographic = 2 }

	public sealed class Camera : Behaviour
	{
		[field: SerializeField] public int cullingMask { get; set; } = -1;
		[field: SerializeField] public TransparencySortMode transparencySortMode { get; set; }
		// The first enabled camera tagged "MainCamera" on an active object, as in Unity.
		public static Camera main {
			get {
				foreach (Camera c in Engine.findAll(typeof(Camera))) if (c.enabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}
	}

	public sealed class ParticleSystem : Component
	{
		[SerializeField] float rate = 10, speed = 5;
		[SerializeField] bool emitting = true;

		public struct MinMaxCurve
		{
			public float constantMax;
			public MinMaxCurve(float constant) { constantMax = constant; }
		}
		public struct EmissionModule
		{
			internal ParticleSystem ps;
			public bool enabled { get { return ps.emitting; } set { ps.emitting = value; } }
			public MinMaxCurve rate { get { return new MinMaxCurve(ps.rate); } set { ps.rate = value.constantMax; } }
		}
		public EmissionModule emission { get { return new EmissionModule { ps = this }; } }
		public float emissionRate { get { return rate; } set { rate = value; } }
		public bool enableEmission { get { return emitting; } set { emitting = value; } }
		public float startSpeed { get { return speed; } set { speed = value; } }
		// particles are drawn only: nothing to do without a renderer
		public void Play() { }
		public void Play(bool withChildren) { }
		public void Emit(int count) { }
	}

	public sealed class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public void SetTrigger(string name) { parameters[name] = true; }
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) {
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}
		// Cubic Hermite with flat tangents between the neighbouring keys; clamped outside the keys.
		public float Evaluate(float t) {
			if (keys == null || keys.Length == 0) return 0;
			if (t <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++) {
				Keyframe a = keys[i - 1], b = keys[i];
				if (t > b.time) continue;
				float d = b.time - a.time, s = d > 0 ? (t - a.time) / d : 0, s2 = s * s, s3 = s2 * s;
				return a.value + (b.value - a.value) * (3 * s2 - 2 * s3);
			}
			return keys[keys.Length - 1].value;
		}
	}
}
