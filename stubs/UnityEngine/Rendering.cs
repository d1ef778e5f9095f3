// Stand-in for the game engine (UnityEngine): nothing is drawn; cameras, lights, renderers, meshes,
// materials, shaders and textures are plain value holders.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public int cullingMask = -1;
		public float depth;
		public float fieldOfView = 60f;
		public float orthographicSize = 5f;

		// The first enabled camera tagged "MainCamera" in the scene.
		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
					if (c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public void CopyFrom(Camera other)
		{
			clearFlags = other.clearFlags;
			cullingMask = other.cullingMask;
			depth = other.depth;
			fieldOfView = other.fieldOfView;
			orthographicSize = other.orthographicSize;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}

		// Screen and world meet as for an orthographic view: the screen's height spans 2 * orthographicSize.
		float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

		/// <summary>
		/// Every camera maps as an orthographic one here, ignoring fieldOfView, while Unity uses
		/// the camera's own projection, which is perspective by default.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(local.x / UnitsPerPixel + Screen.width * 0.5f, local.y / UnitsPerPixel + Screen.height * 0.5f, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 local = new Vector3((position.x - Screen.width * 0.5f) * UnitsPerPixel, (position.y - Screen.height * 0.5f) * UnitsPerPixel, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 s = WorldToScreenPoint(position);
			return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.forward);
		}
	}

	public enum LightType { Directional = 1, Point = 2 }

	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public bool receiveShadows = true;
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
		public Bounds bounds;
		Material[] m_materials;

		public Material material
		{
			// Hands back the stored material itself, while Unity gives the renderer its own copy
			// of it on first access.
			get { return materials.Length > 0 ? m_materials[0] : null; }
			set { m_materials = new Material[] { value }; }
		}

		public Material[] materials
		{
			get { return m_materials ?? (m_materials = new Material[] { new Material((Shader)null) }); }
			set { m_materials = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		readonly List<Vector3> m_positions = new List<Vector3>();

		public void SetPosition(int index, Vector3 position)
		{
			while (m_positions.Count <= index) m_positions.Add(Vector3.zero);
			m_positions[index] = position;
		}
	}

	public class MeshFilter : Component
	{
		Mesh m_mesh;

		public Mesh mesh
		{
			// Shares one mesh with sharedMesh, while Unity copies the shared mesh for this filter
			// on first access to mesh.
			get { return m_mesh ?? (m_mesh = new Mesh()); }
			set { m_mesh = value; }
		}

		public Mesh sharedMesh
		{
			get { return m_mesh; }
			set { m_mesh = value; }
		}
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		public Bounds bounds;

		public void Clear()
		{
			vertices = new Vector3[0];
			normals = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			triangles = new int[0];
		}

		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices) b.Encapsulate(v);
			bounds = b;
		}

		/// <summary>
		/// Leaves the normals as they are, while Unity computes them from the triangles.
		/// </summary>
		public void RecalculateNormals() { }

		public void Optimize() { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
		public Shader shader;
		public int renderQueue = 2000;

		Material() { }

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			CopyPropertiesFromMaterial(source);
			shader = source.shader;
			renderQueue = source.renderQueue;
			name = source.name;
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			foreach (KeyValuePair<string, object> kv in mat.m_values) m_values[kv.Key] = kv.Value;
		}

		T Get<T>(string name, T fallback)
		{
			object v;
			return m_values.TryGetValue(name, out v) && v is T ? (T)v : fallback;
		}

		// The stand-in shader has every property.
		public bool HasProperty(string name) { return true; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public Vector2 mainTextureScale { get { return Get("_MainTex_ST_scale", Vector2.one); } set { SetTextureScale("_MainTex", value); } }

		public Vector2 mainTextureOffset { get { return Get("_MainTex_ST_offset", Vector2.zero); } set { SetTextureOffset("_MainTex", value); } }

		public Color GetColor(string name) { return Get(name, Color.white); }

		public void SetColor(string name, Color value) { m_values[name] = value; }

		public float GetFloat(string name) { return Get(name, 0f); }

		public void SetFloat(string name, float value) { m_values[name] = value; }

		public void SetInt(string name, int value) { m_values[name] = (float)value; }

		public void SetVector(string name, Vector4 value) { m_values[name] = value; }

		public Texture GetTexture(string name) { return Get<Texture>(name, null); }

		public void SetTexture(string name, Texture value) { m_values[name] = value; }

		public void SetTextureOffset(string name, Vector2 value) { m_values[name + "_ST_offset"] = value; }

		public void SetTextureScale(string name, Vector2 value) { m_values[name + "_ST_scale"] = value; }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, object> s_globals = new Dictionary<string, object>();

		Shader() { }

		public static Shader Find(string name)
		{
			Shader s;
			// Any name gives a shader here, one kept per name, while Unity returns null for a
			// shader it cannot find.
			if (!s_shaders.TryGetValue(name, out s) || !s) s_shaders[name] = s = new Shader { name = name };
			return s;
		}

		public static void SetGlobalColor(string name, Color value) { s_globals[name] = value; }

		public static void SetGlobalVector(string name, Vector4 value) { s_globals[name] = value; }

		public static void WarmupAllShaders() { }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }

		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		static Texture2D s_black;

		Texture2D() : this(2, 2) { }

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public static Texture2D blackTexture { get { return s_black ? s_black : (s_black = new Texture2D(4, 4) { name = "black" }); } }
	}
}

namespace UnityEngine.Rendering
{
	public enum GraphicsDeviceType { Direct3D9 = 1, OpenGLCore = 17 }

	public enum ShadowCastingMode { On = 1 }
}
