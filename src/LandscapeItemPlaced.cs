using UnityEngine;

/// <summary>
/// One item on the track: pos.x is spline time and pos.y the height above the ground. Saved with
/// the template's type name, which the environment resolves.
/// </summary>
public class LandscapeItemPlaced
{
	public Vector2 pos;
	public float rotation = 0;
	public string itemName;
	
	private LandscapeItem itemTemplate;
	
	// Set once its prefab is instantiated; not saved.
	public bool generated { get; set; }
	
	public LandscapeItem ItemTemplate
	{
		get
		{
			return itemTemplate;
		}
	}
	
	public LandscapeItemPlaced()
	{
	}
	
	public LandscapeItemPlaced(Vector2 pos, LandscapeItem itemTemplate)
	{
		this.pos = pos;
		this.itemTemplate = itemTemplate;
		this.itemName = itemTemplate.typeName;
	}
}
