/*
 * Places groups of pickup items across the region. A random gap separates the groups, and within a
 * group each item sits 3.5 units further along x. The generator is seeded first so a seed repeats
 * the same layout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PickupPlacementModifier : LevelModifier
{
	public float minSpacing = 100;
	public float maxSpacing = 200;
	public int groupLengthMin = 5;
	public int groupLengthMax = 10;
	public string pickupItemName = "coin";
	
	public PickupPlacementModifier(float regionMin, float regionMax) : base(regionMin, regionMax)
	{
		modType = ModifierType.PickupPlacement;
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
		LandscapeItem itemTemplate = landscape.Environment.items.Where(i => i.typeName == pickupItemName).FirstOrDefault();
		// A missing template ends the method here, before the base class realigns the trailing
		// nodes.
		if (itemTemplate == null)
		{
			Debug.Log("[Item Placement] Item '" + pickupItemName + "' not found in level environment template list");
			return;
		}

		for (float xpos = minx + Random.Range(minSpacing, maxSpacing); xpos < maxx; xpos += Random.Range(minSpacing, maxSpacing))
		{
			// Unity's int Range excludes the maximum, so the defaults give groups of 5 to 9.
			int itemsToPlace = Random.Range(groupLengthMin, groupLengthMax);
			while (itemsToPlace-- > 0)
			{
				float time = landscape.GetTimeForX(xpos);
				float baseY = Random.Range(itemTemplate.miny, itemTemplate.maxy);
				LandscapeItemPlaced item = new LandscapeItemPlaced(new Vector2(time, baseY), itemTemplate);
				landscape.nodes[Mathf.FloorToInt(time)].items.Add(item);
				
				// Steps inside a group also move xpos, so the next gap is measured from the
				// group's end. A group of 5 starting at 100 puts items at 100 to 114, and the next
				// gap starts from 117.5.
				xpos += 3.5f;
				if (xpos > maxx)
				{
					break;
				}
			}
		}

		base.PerformModification(landscape);
	}
}
