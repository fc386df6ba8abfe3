/*
 * Sprite describes one named region of a texture atlas: its material, UV rectangle and pixel size.
 * SpriteManager is a lazily created singleton holding nothing but its own instance.
 */
using UnityEngine;

namespace GarviRio.Sprite {
public class Sprite {
	public string name;
	
	private Material _material;
	public Material Material {
		get {
			return _material;
		}
	}

	public Vector2 uvMin;
	public Vector2 uvMax;
	
	public float sourceAspect;
	public int pixelWidth;
	public int pixelHeight;

	/// <summary>
	/// WorldSprite flips the v values with 1-v when building its mesh.
	/// </summary>
	public Sprite(string name, Material material, Vector2 uvMin, Vector2 uvMax, float sourceAspect, int pixelWidth, int pixelHeight) {
		this.name = name;
		this._material = material;
		this.uvMin = uvMin;
		this.uvMax = uvMax;
		this.sourceAspect = sourceAspect;
		this.pixelWidth = pixelWidth;
		this.pixelHeight = pixelHeight;
	}
}

public class SpriteManager {
	private static SpriteManager instance;
	/// <summary>
	/// Created on first access; later calls return the same object.
	/// </summary>
	public static SpriteManager Instance {
		get {
			if (instance==null) {
				instance = new SpriteManager();
			}
			return instance;
		}
	}
}

}
