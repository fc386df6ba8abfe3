// Stand-in for Unity's Camera (orthographic projection over Screen.width/height), Mesh and MeshFilter (keep their
// arrays), and the drawing classes Renderer, Material, Shader, Graphics, GUI, GUILayout and Gizmos (which draw nothing).

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public float aspect { get { return Screen.width / (float)Screen.height; } }
		public float pixelHeight { get { return Screen.height; } }

		public static Camera main
		{
			get
			{
				foreach (Object o in Host.Active)
				{
					Camera c = o as Camera;
					// Any enabled Camera qualifies here; Unity's Camera.main returns only an
					// enabled camera tagged MainCamera.
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			// The view here always looks along world +z whatever the camera's rotation, unlike
			// Unity, which uses the camera's orientation.
			Vector3 cam = transform.position;
			float halfH = orthographicSize, halfW = orthographicSize * aspect;
			return new Vector3((p.x - cam.x + halfW) / (2 * halfW) * Screen.width, (p.y - cam.y + halfH) / (2 * halfH) * Screen.height, p.z - cam.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 cam = transform.position;
			float halfH = orthographicSize, halfW = orthographicSize * aspect;
			return new Vector3(cam.x + p.x / Screen.width * 2 * halfW - halfW, cam.y + p.y / Screen.height * 2 * halfH - halfH, cam.z + p.z);
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), Vector3.forward);
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
		public Color[] colors { get; set; } = new Color[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			triangles = new int[0];
			colors = new Color[0];
		}

		public void RecalculateNormals() { }

		public void Optimize() { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Renderer : Component
	{
		public Material material { get; set; }
		public bool castShadows { get; set; }
		public bool receiveShadows { get; set; }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name yields a new Shader here; Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { Shader s = new Shader(); s.name = name; return s; }
	}

	public class Material : Object
	{
		public Material(Shader shader) { }

		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public static class Graphics
	{
		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
	}

	public class GUIStyleState
	{
		public Texture2D background { get; set; }
	}

	public class GUIStyle
	{
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public class GUISkin : Object
	{
		public GUIStyle box { get; set; } = new GUIStyle();
		public GUIStyle label { get; set; } = new GUIStyle();
	}

	public sealed class GUILayoutOption
	{
	}

	public static class GUI
	{
		public static GUISkin skin { get; } = new GUISkin();
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }

		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, Texture image, GUIStyle style) { }
		/// <summary>
		/// Always false here; Unity returns true on the frame the button is clicked.
		/// </summary>
		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return false; }
		public static void BeginGroup(Rect position, GUIStyle style) { }
		public static void EndGroup() { }
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend) { }
	}

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void BeginArea(Rect screenRect, GUIStyle style) { }
		public static void EndArea() { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
