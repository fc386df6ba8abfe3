using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using GarviRio.Sprite;

/// <summary>
/// A level's look, loaded from Resources/Environments: the item templates, the sprite sheets and
/// ground sprites (by name), and the default item placement.
/// </summary>
public class LevelEnvironment
{
	public string spriteSheetName;
	public string itemsSpriteSheetName;
	public string groundLineSpriteName;
	public string groundFillSpriteName;
	
	public List<LandscapeItem> items = new List<LandscapeItem>();
	public List<ItemPlacementModifier.ItemPlacementSettings> defaultItemPlacementSettings;
	
	public SpriteSheet SpriteSheet
	{
		get
		{
			return SpriteSheet.FindSheet(spriteSheetName);
		}
	}
	
	public SpriteSheet ItemsSpriteSheet
	{
		get
		{
			return SpriteSheet.FindSheet(itemsSpriteSheetName);
		}
	}
	
	public GarviRio.Sprite.Sprite GroundLineSprite
	{
		get
		{
			return SpriteSheet.GetSprite(groundLineSpriteName);
		}
	}
	
	public GarviRio.Sprite.Sprite GroundFillSprite
	{
		get
		{
			return SpriteSheet.GetSprite(groundFillSpriteName);
		}
	}
	
	public LandscapeItem FindItemTemplate(LandscapeItemPlaced placed)
	{
		return items.Where(i => i.typeName == placed.itemName).FirstOrDefault();
	}
}
