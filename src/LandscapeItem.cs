/*
 * Describes a landscape item and lazily looks up its sprite and prefab by name, caching each
 * result.
 */
using UnityEngine;

public class LandscapeItem 
{
	public int freq = 1;
	public string typeName;
	public string spritename; // name in sprite sheet data
	public string prefabname;
	public Vector2 centre;
	public Vector2 size; // how many px it takes up in sprite sheet
	public float z;
	public float miny;
	public float maxy;
	
	private GarviRio.Sprite.Sprite _sprite;
	
	public GarviRio.Sprite.Sprite Sprite
	{
		get
		{
			// A null name returns null without any lookup.
			if 
				(spritename == null) return null;
			else
			{
				// A failed lookup leaves the cache null, so each later access searches again.
				if (_sprite == null)
					_sprite = GarviRio.Sprite.SpriteSheet.FindSprite(spritename);
				
				return _sprite;
			}
		}
	}
	
	private GameObject _prefab;
	
	public GameObject Prefab
	{
		get
		{
			if 
				(prefabname == null) return null;
			else
			{
				if (_prefab == null)
				{
					// Logs only when actually loading, not on cached reads.
					Debug.Log("Loading prefab " + prefabname);
					_prefab = Resources.Load(prefabname) as GameObject;
				}
				
				return _prefab;
			}
		}
	}
}
