/*
 * Scatters copies of environment item templates across the region at random gaps, with one pass
 * for each settings entry. It can skip spots where an item already sits. The generator is seeded
 * first, so the same seed repeats the same layout. Each placed item stores a landscape spline time
 * as its x and a random y between the template's miny and maxy. It is attached to the node whose
 * index is the integer part of that time. The base class then realigns the trailing nodes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ItemPlacementModifier : LevelModifier
{
	/// <summary>
	/// Placement rules for one item type: itemName must match a template's typeName, and each gap
	/// is drawn from minSpacing to maxSpacing.
	/// </summary>
	public class ItemPlacementSettings
	{
		public float minSpacing = 10;
		public float maxSpacing = 20;
		public string itemName = string.Empty;
		public bool avoidOverlapping = true;
    }

	/// <summary>
	/// The collision test runs only when both this flag and the entry's own avoidOverlapping are
	/// true.
	/// </summary>
	public bool avoidOverlapping = false;
	public bool useEnvironmentDefaults = false;

	public List<ItemPlacementSettings> itemPlacementSettings = new List<ItemPlacementSettings>();
		
	public ItemPlacementModifier(float regionMin, float regionMax) : base(regionMin, regionMax)
	{
		modType = ModifierType.ItemPlacement;
	}
	
	public override bool UsesRandomSeed()
	{
		return true;
	}

	public override void PerformModification(SplineLandscape landscape)
	{
		SeedRandomGenerator();
		ApplyPinToEnd(landscape);

		IEnumerable<SplineLandscape.Node> nodeRange = landscape.nodes.Where( n => n.pos.x >= regionMin && n.pos.x <= regionMax);
		float minx = nodeRange.First().pos.x;
		float maxx = nodeRange.Last().pos.x;

		// Check if using default
		if (useEnvironmentDefaults && landscape.Environment.defaultItemPlacementSettings != null)
		{
			// Assigns the environment's list object itself, not a copy.
			itemPlacementSettings = landscape.Environment.defaultItemPlacementSettings;
		}

		foreach (ItemPlacementSettings itemSettings in itemPlacementSettings)
		{
			LandscapeItem itemTemplate = landscape.Environment.items.Where(i => i.typeName == itemSettings.itemName).FirstOrDefault();
			if (itemTemplate == null)
			{
				Debug.Log("[Item Placement] Item '" + itemSettings.itemName + "' not found in level environment template list");
				continue;
			}
			
			float itemWidth = itemTemplate.size.x;
		
			// The first item lands one random gap past minx, and each next item one more gap on;
			// placement stops before maxx. With minx 0 and spacing 10–20, the first item sits
			// somewhere from 10 to 20.
			for (float xpos = minx + Random.Range(itemSettings.minSpacing, itemSettings.maxSpacing); xpos < maxx; xpos += Random.Range(itemSettings.minSpacing, itemSettings.maxSpacing))
			{
				float time = landscape.GetTimeForX(xpos);
			    bool intersects = false;
			    if (avoidOverlapping && itemSettings.avoidOverlapping)
			    {
			        // Actually test for collision
					float leftEdge = landscape.GetPosition(time).x - itemTemplate.centre.x;
					// Only items within one unit of spline time on either side are checked.
					List<LandscapeItemPlaced> itemsThere = landscape.GetItemsForRange(time - 1, time + 1);
			        foreach (var checkItem in itemsThere)
			        {
						// A placed item's pos.x holds a spline time, so GetPosition turns it back
						// into a world x before the edges are compared.
						float otherX = landscape.GetPosition(checkItem.pos.x).x - checkItem.ItemTemplate.centre.x;
						float otherWidth = checkItem.ItemTemplate.size.x;
						// Each edge is widened by a full item width, so items within a width of
						// each other count as overlapping.
						if ((leftEdge + itemWidth) > (otherX - otherWidth) && (leftEdge - itemWidth) < (otherX + otherWidth))
						{
							intersects = true;
						}
					}
				}
				if (!intersects)
				{
		            float baseY = Random.Range(itemTemplate.miny, itemTemplate.maxy);
				    LandscapeItemPlaced item = new LandscapeItemPlaced(new Vector2(time, baseY), itemTemplate);
			        // The integer part of the spline time selects the node that owns the item.
			        landscape.nodes[Mathf.FloorToInt(time)].items.Add(item);
			    }
			}
		}

		base.PerformModification(landscape);
	}
}
