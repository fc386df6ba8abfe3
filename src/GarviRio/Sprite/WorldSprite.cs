/*
 * Draws a sprite from a loaded sprite sheet as a textured quad, and can animate it by swapping in
 * sprites frame by frame. Create finds the sprite by name through SpriteSheet.FindSprite, sets
 * uvScale from the sheet's texture width and calls CreateQuadMesh. CreateQuadMesh sizes the quad,
 * rebuilds the shared mesh and assigns the material. PlayAnimation sets the state that Update
 * passes to UpdateAnimation, which loads frames named from animationName plus a two-digit index.
 */
using UnityEngine;

namespace GarviRio.Sprite {
public class WorldSprite : MonoBehaviour {

	/// <summary>
	/// Used only when scale is positive: 40 sprite pixels make one world unit.
	/// </summary>
	private const float pixelsToWorld = 40;

	/// <summary>
	/// A value of zero or below keeps size as set in the inspector.
	/// </summary>
	public float scale = -1;

	public string spriteName;
	public Vector2 size = new Vector2(1,1);
	public bool createOnLoad = false;
	public bool maintainAspectRatio = true;
	
	public int uvPaddingPixels = 0;
	
	public Texture texture;
	
	public Color[] vertColors = new Color[]{Color.white, Color.white, Color.white, Color.white};

	private float uvScale = 1/2048.0f;

	private string animationName;
	private float speed;
	private bool looping;
	
	private float timer;
	private int frameIndex;
	private bool playing;
	
	private Sprite sprite;
	public Sprite Sprite {
		get {
			return sprite;
		}
	}

	protected void Awake() {
		playing = false;
	}
	
	protected void Start() {
		if (createOnLoad) {
			if (!string.IsNullOrEmpty(spriteName)) {
				this.Create();
			}
		}
	}
	
	protected void Update() {
		if (playing) {
			UpdateAnimation();
		}
	}

	public void Create() {
		Create(spriteName);
	}
	public void Create(string spriteName) {
		SpriteSheet sheet;
		Sprite sprite = SpriteSheet.FindSprite(spriteName, out sheet);
		if (sprite==null) {
			Debug.LogError("Sprite \""+spriteName+"\" not found in any loaded sprite sheet!");
			return;
		}
		
		// Both the horizontal and the vertical UV padding use this width-based scale.
		this.uvScale = 1.0f/sheet.texture.width;
		
		CreateQuadMesh(sprite);
		this.sprite = sprite;
	}
	
	public Mesh CreateQuadMesh(Sprite sprite) {
		if (scale>0) {
			// Example: scale 1 with an 80x40 pixel sprite gives a size of 2 by 1.
			size.x = scale*sprite.pixelWidth/pixelsToWorld;
			size.y = scale*sprite.pixelHeight/pixelsToWorld;
		}
		// Aspect correction runs last and overrides size.y, so the width alone decides the scale.
		if (maintainAspectRatio) {
			float aspect = sprite.pixelHeight/((float) sprite.pixelWidth);			
			size.y = size.x * aspect;
		}
		
		float halfWidth = size.x/2.0f;
		float halfHeight = size.y/2.0f;
		float uvPadding = uvPaddingPixels*uvScale;
		float uvVertPadding = uvPaddingPixels*uvScale;

		MeshRenderer renderer = GetComponent<MeshRenderer>();
		if (renderer==null) {
			renderer = gameObject.AddComponent<MeshRenderer>();
		}
		
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if (meshFilter==null) {
			meshFilter = gameObject.AddComponent<MeshFilter>();
		}
		
		// An existing shared mesh is cleared and refilled rather than replaced, so each frame
		// change rewrites the same mesh object.
		Mesh mesh = meshFilter.sharedMesh;
		if (mesh==null) {
			mesh = new Mesh();
		}
		mesh.Clear();
		
		mesh.vertices = new Vector3[] {
			new Vector3(-halfWidth, -halfHeight, 0),
			new Vector3(halfWidth, -halfHeight, 0),
			new Vector3(halfWidth, halfHeight, 0),
			new Vector3(-halfWidth, halfHeight, 0)
		};
		// The v values are flipped, so the bottom vertices take uvMax.y and the top vertices take
		// uvMin.y.
		mesh.uv = new Vector2[] {
			new Vector2(sprite.uvMin.x+uvPadding, 1-(sprite.uvMax.y-uvVertPadding)),
			new Vector2(sprite.uvMax.x-uvPadding, 1-(sprite.uvMax.y-uvVertPadding)),
			new Vector2(sprite.uvMax.x-uvPadding, 1-(sprite.uvMin.y+uvVertPadding)),
			new Vector2(sprite.uvMin.x+uvPadding, 1-(sprite.uvMin.y+uvVertPadding))
		};
		mesh.triangles = new int[] {
			0, 2, 1,
			2, 0, 3
		};
		mesh.colors = vertColors;
		renderer.material = sprite.Material;
		renderer.castShadows = false;
		renderer.receiveShadows = false;
		meshFilter.sharedMesh = mesh;
		return mesh;
	}
	
	/// <summary>
	/// CreateQuadMesh adds the components back, so a later Create or animation frame shows the
	/// sprite again.
	/// </summary>
	public void Hide() {
		DestroyObject(GetComponent<MeshRenderer>());
		DestroyObject(GetComponent<MeshFilter>());
	}
	
	public void PlayAnimation(string animationName, float speed, bool looping) {
		this.animationName = animationName;
		this.speed = speed;
		this.looping = looping;
		timer = 0;
		// No frame is shown yet, so the first update loads frame 00.
		frameIndex = -1;
		playing = true;
	}
	
	public void StopAnimation() {
		playing = false;
	}
	
	protected void UpdateAnimation() {
		// speed is seconds per frame: with speed 0.1 and the timer at 0.25, the index is 2, so the
		// frame name is animationName followed by "02".
		int curIndex = Mathf.FloorToInt(timer/speed);
		if (curIndex!=frameIndex) {
			string curAnimationFrame = string.Format("{0}{1:00}", animationName, curIndex);
            Sprite curSprite = SpriteSheet.FindSprite(curAnimationFrame);
            if (curSprite != null) {
                CreateQuadMesh(curSprite);
            } else {    // No more frames
                if (looping) {
                    timer = 0.0f;
                } else {
                    playing = false;
                }
            }
			frameIndex = curIndex;
		}
		timer += Time.deltaTime;
	}

}

}
