using System.Collections.Generic;
using UnityEngine;

namespace GarviRio.Sprite {
/// <summary>
/// A texture and its named sub-textures. FindSheet loads a sheet from Resources/SpriteSheets
/// (the texture and a text asset of the same name holding its SerializableSpriteSheet) and keeps
/// it; FindSprite searches the sheets kept so far, in the order they were loaded.
/// </summary>
public class SpriteSheet {
	private const string path = "SpriteSheets/";

	private static List<SpriteSheet> sheets = new List<SpriteSheet>();

	public class SerializableSpriteSheet {
		public class SubTexture {
			public string name;
			public int x;
			public int y;
			public int width;
			public int height;
		}

		public int width;
		public int height;
		public List<SubTexture> textureAtlas;
	}

	public Texture texture;

	public string Name {
		get;
		set;
	}

	private Material material;
	public Material Material {
		get {
			return material;
		}
	}

	private Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

	/// <summary>
	/// Throws when the sheet's data cannot be read; a failed sheet is not kept.
	/// </summary>
	public static SpriteSheet FindSheet(string name) {
		SpriteSheet sheet = sheets.Find((x) => x.Name == name);
		if (sheet != null) {
			return sheet;
		}

		sheet = new SpriteSheet();
		sheet.texture = Resources.Load(path + name, typeof(Texture)) as Texture;
		sheet.CreateMaterial();
		sheet.Name = name;

		TextAsset data = Resources.Load(path + name, typeof(TextAsset)) as TextAsset;
		sheet.LoadSerializedData(Serializer.Deserialize<SerializableSpriteSheet>(data.text));

		sheets.Add(sheet);
		return sheet;
	}

	public static Sprite FindSprite(string name) {
		SpriteSheet sheet;
		return FindSprite(name, out sheet);
	}

	public static Sprite FindSprite(string name, out SpriteSheet sheet) {
		foreach (SpriteSheet s in sheets) {
			Sprite sprite = s.GetSprite(name);
			if (sprite != null) {
				sheet = s;
				return sprite;
			}
		}
		sheet = null;
		return null;
	}

	public void CreateMaterial() {
		material = new Material(Shader.Find("Unlit/Transparent"));
		material.mainTexture = texture;
	}

	/// <summary>
	/// UVs count from the top left of the sheet. A width or height of 0 (as the font loaders
	/// give) takes the texture's.
	/// </summary>
	public void LoadSerializedData(SerializableSpriteSheet data) {
		float width = data.width > 0 ? data.width : texture.width;
		float height = data.height > 0 ? data.height : texture.height;

		foreach (SerializableSpriteSheet.SubTexture sub in data.textureAtlas) {
			sprites[sub.name] = new Sprite(sub.name, material,
				new Vector2(sub.x / width, sub.y / height),
				new Vector2((sub.x + sub.width) / width, (sub.y + sub.height) / height),
				sub.width / (float)sub.height, sub.width, sub.height);
		}
	}

	public Sprite GetSprite(string name) {
		Sprite sprite;
		sprites.TryGetValue(name, out sprite);
		return sprite;
	}
}

}
