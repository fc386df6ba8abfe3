/*
 * A level modifier that adds hand-placed items to the landscape's nodes. It matches each entry's
 * itemName against the environment's item templates and converts the entry's x into spline time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Places items by hand at given x positions and heights; positions outside the region are skipped.
/// </summary>
public class ItemManualPlacementModifier : LevelModifier
{
	public class ItemManualPlacementSettings
	{
		public string itemName = string.Empty;
		public float x = 0;
		public float y = 0;
	}
	
	public List<ItemManualPlacementSettings> itemPlacementSettings = new List<ItemManualPlacementSettings>();
	
	public ItemManualPlacementModifier(float regionMin, float regionMax) : base(regionMin, regionMax)
	{
		modType = ModifierType.ItemManualPlacement;
	}
	
	public override void PerformModification(SplineLandscape landscape)
	{
		ApplyPinToEnd(landscape);
		
		// Both bounds are inclusive: with a region of 0 to 100, x = 100 is placed and x = 100.5 is
		// skipped.
		foreach (ItemManualPlacementSettings placement in itemPlacementSettings.Where(p => p.x >= regionMin && p.x <= regionMax))
		{
			// The first template whose typeName matches is used; any later duplicates are ignored.
			LandscapeItem itemTemplate = landscape.Environment.items.Where(i => i.typeName == placement.itemName).FirstOrDefault();
			if (itemTemplate == null)
			{
				Debug.Log("[Item Manual Placement] Item '" + placement.itemName + "' not found in level environment template list");
				continue;
			}
			
			float time = landscape.GetTimeForX(placement.x);
			LandscapeItemPlaced item = new LandscapeItemPlaced(new Vector2(time, placement.y), itemTemplate);
			// The item goes to the node at the floor of its spline time: time 3.7 is added to
			// nodes[3] with pos (3.7, y).
			landscape.nodes[Mathf.FloorToInt(time)].items.Add(item);
		}
		
		base.PerformModification(landscape);
	}
}
