/// <summary>
/// Draws debug icons and textured meshes using textures loaded by name through Resources. The icon
/// methods turn a world position into GUI coordinates and skip icons that are behind the camera or
/// off screen. They draw the texture as a label-styled button so the caller learns of clicks, and
/// as GUI calls they belong in OnGUI. The circle and quad methods build a new mesh and
/// Transparent/Diffuse material per call, queue them with Graphics.DrawMesh and pass both to
/// KeepForThisFrame for later destruction. Textures are cached by name, including failed loads.
/// </summary>
public static class MeshGizmos {
	private static UnityEngine.Texture2D GetTexture(string textureName) {
		UnityEngine.Texture2D texture = null;
		if (_textures.TryGetValue(textureName, out texture)) {
			return texture;
		}
		else {
			texture = UnityEngine.Resources.Load(textureName) as UnityEngine.Texture2D;
			// A missing texture is cached as null, so it is looked up once and later calls fail at
			// once.
			_textures.Add(textureName, texture);
			return texture;
		}
	}

	public static bool DrawIcon(UnityEngine.Vector3 worldPosition, float scale, string textureName, UnityEngine.Camera camera) {
        UnityEngine.Texture2D texture = GetTexture(textureName);
        if (texture == null) return false;
        return DrawIcon(worldPosition, scale, texture, camera);
	}

	public static bool DrawIcon(UnityEngine.Vector3 worldPosition, float scale, UnityEngine.Texture2D texture, UnityEngine.Camera camera) {
		UnityEngine.Vector3 screenPosition = camera.WorldToScreenPoint(worldPosition);
		// Screen points start at the bottom left and GUI at the top left, so y is flipped.
		screenPosition.y = UnityEngine.Screen.height - screenPosition.y;
		// Negative z means the point is behind the camera.
		if (screenPosition.z < 0f) return false;
		if (scale <= 0f) {
		    // Scale by depth: z 10 gives 0.9, z 50 gives 0.5, and from z 70 on the floor of 0.3
		    // holds.
		    scale = UnityEngine.Mathf.Clamp(1f - screenPosition.z / 100f, 0.3f, 1f);
		}
		return DrawIcon(new UnityEngine.Vector2(screenPosition.x, screenPosition.y), scale, texture);
	}

	public static bool DrawIcon(UnityEngine.Vector2 screenPosition, float scale, string textureName) {
		UnityEngine.Texture2D texture = GetTexture(textureName);
		if (texture == null) return false;
		return DrawIcon(screenPosition, scale, texture);
	}

	public static bool DrawIcon(UnityEngine.Vector2 screenPosition, float scale, UnityEngine.Texture2D texture) {
		float width = texture.width * scale;
		float height = texture.height * scale;
		float halfWidth = width / 2f;
		float halfHeight = height / 2f;
		UnityEngine.Rect rect = new UnityEngine.Rect(screenPosition.x - halfWidth, screenPosition.y - halfHeight, width, height);
		// The area is grown by half the icon on every side, so an icon whose centre is just off
		// screen but whose edge shows is still drawn.
		UnityEngine.Rect screenRect = new UnityEngine.Rect(-halfWidth, -halfHeight, UnityEngine.Screen.width + width, UnityEngine.Screen.height + height);
		if (!screenRect.Contains(screenPosition)) return false;
		// True only when the icon is clicked; the label style drops the button background.
		return UnityEngine.GUI.Button(rect, texture, UnityEngine.GUI.skin.label);
	}

	public static void DrawTexturedCircle(UnityEngine.Vector3 position, UnityEngine.Vector3 up, float radius, float thickness, int segments, string textureName, UnityEngine.Color color) {
		UnityEngine.Texture2D texture = GetTexture(textureName);
		if (texture == null) return;
		UnityEngine.Mesh circle = new UnityEngine.Mesh();
		UnityEngine.Material material = new UnityEngine.Material(UnityEngine.Shader.Find("Transparent/Diffuse"));
		KeepForThisFrame(circle, material);
		material.mainTexture = texture;
		circle.Clear();
		float textureScaling = 0f;
		float textureScalingStep = 1f / 4f;
		float halfThickness = thickness / 2f;
		System.Collections.Generic.List<UnityEngine.Vector3> vertices = new System.Collections.Generic.List<UnityEngine.Vector3>();
		System.Collections.Generic.List<UnityEngine.Vector2> uvs = new System.Collections.Generic.List<UnityEngine.Vector2>();
		System.Collections.Generic.List<int> triangles = new System.Collections.Generic.List<int>();
		// Steps around a full turn in the XZ plane, adding an outer then an inner vertex per
		// angle; segments 4 gives angles 0, 90, 180, 270 and 360 and 10 vertices, the last pair
		// matching the first to close the ring.
		for (float i = 0f; i <= 360f; i += 360f / segments) {
			float radians = UnityEngine.Mathf.Deg2Rad * i;
			UnityEngine.Vector3 perp = new UnityEngine.Vector3(UnityEngine.Mathf.Sin(radians), 0f, UnityEngine.Mathf.Cos(radians));
			// v is a quarter of the angle in degrees, running 0 to 90 around the ring and
			// repeating the texture along it, while u runs from 0 outside to 1 inside.
			textureScaling = textureScalingStep * i;
			UnityEngine.Vector3 vertex;
			vertex = perp * (radius + halfThickness);
			vertices.Add(vertex);
			uvs.Add(new UnityEngine.Vector2(0f, textureScaling));
			vertex = perp * (radius - halfThickness);
			vertices.Add(vertex);
			uvs.Add(new UnityEngine.Vector2(1f, textureScaling));
		}
		// Consecutive angles form a quad of two triangles from outer i, inner i+1, outer i+2 and
		// inner i+3.
		for (int i = 0, sz = vertices.Count - 2; i < sz; i += 2) {
			triangles.Add(i);
			triangles.Add(i + 2);
			triangles.Add(i + 1);
			triangles.Add(i + 1);
			triangles.Add(i + 2);
			triangles.Add(i + 3);
		}
		circle.vertices = vertices.ToArray();
		circle.uv = uvs.ToArray();
		circle.triangles = triangles.ToArray();
		circle.Optimize();
		material.color = color;
		UnityEngine.Graphics.DrawMesh(circle, position, UnityEngine.Quaternion.identity, material, 0);
	}

	public static void DrawTexturedQuad(UnityEngine.Vector3 position, UnityEngine.Vector3 up, UnityEngine.Vector3 forward, float size, string textureName, UnityEngine.Color color) {
		DrawTiledTexturedQuad(position, up, forward, size, size, textureName, color, 1, 1);
	}

	public static void DrawTiledTexturedQuad(UnityEngine.Vector3 position, UnityEngine.Vector3 up, UnityEngine.Vector3 forward, float width, float height, string textureName, UnityEngine.Color color, int tileX, int tileY) {
		UnityEngine.Texture2D texture = GetTexture(textureName);
		if (texture == null) return;
		UnityEngine.Color color0 = UnityEngine.Color.white;
		UnityEngine.Mesh quad = new UnityEngine.Mesh();
		UnityEngine.Material material = new UnityEngine.Material(UnityEngine.Shader.Find("Transparent/Diffuse"));
		KeepForThisFrame(quad, material);
		material.mainTexture = texture;
		float halfWidth = width / 2f;
		float halfHeight = height / 2f;
		// The quad spans width along right and height along forward, centred on position.
		UnityEngine.Vector3 right = UnityEngine.Vector3.Cross(up, forward);
		quad.Clear();                                                                                         
		quad.vertices = new UnityEngine.Vector3[] { 
			(-(forward * halfHeight) - (right * halfWidth)),
			(-(forward * halfHeight) + (right * halfWidth)),
			( (forward * halfHeight) + (right * halfWidth)),
			( (forward * halfHeight) - (right * halfWidth))
		};
		// UVs beyond 1 repeat the texture; tileX 3 shows it three times across the width.
		quad.uv = new UnityEngine.Vector2[] {
			new UnityEngine.Vector2(0f, 0f), 
			new UnityEngine.Vector2(tileX, 0), 
			new UnityEngine.Vector2(tileX, tileY), 
			new UnityEngine.Vector2(0f, tileY)
		};
		quad.triangles = new int[] { 0, 2, 1, 0, 3, 2 };
		// Vertex colours stay white; the tint comes from material.color.
		quad.colors = new UnityEngine.Color[] { color0, color0, color0, color0 };
		quad.RecalculateNormals();
		material.color = color;
		UnityEngine.Graphics.DrawMesh(quad, position, UnityEngine.Quaternion.identity, material, 0);
	}

	private static System.Collections.Generic.Dictionary<string, UnityEngine.Texture2D> _textures = new System.Collections.Generic.Dictionary<string, UnityEngine.Texture2D>();

	// Graphics.DrawMesh renders a mesh and material later in the frame, so each one is destroyed at
	// the first draw of a later frame.
	private static System.Collections.Generic.List<UnityEngine.Object> _drawn = new System.Collections.Generic.List<UnityEngine.Object>();
	private static int _drawnFrame = -1;

	private static void KeepForThisFrame(UnityEngine.Mesh mesh, UnityEngine.Material material) {
		// The first call in a frame frees everything kept from earlier frames; further calls that
		// frame only add.
		if (_drawnFrame != UnityEngine.Time.frameCount) {
			foreach (UnityEngine.Object drawn in _drawn) UnityEngine.Object.DestroyImmediate(drawn);
			_drawn.Clear();
			_drawnFrame = UnityEngine.Time.frameCount;
		}
		_drawn.Add(mesh);
		_drawn.Add(material);
	}

}
