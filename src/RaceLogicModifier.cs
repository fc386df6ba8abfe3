/*
 * Lays out a race: a start line, evenly spaced checkpoints and a finish line near the region's
 * end. It copies the checkpoint time limit into the creation settings, then flattens the track
 * before the start and after the finish. Nothing in it is random.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class RaceLogicModifier : LevelModifier
{
	public string startItemName = "startline";
	public string checkpointItemName = "checkpoint";
	public string finishItemName = "finishline";

	public float distanceBetweenCheckpoints = 500;
	public float timeBetweenCheckpoints = 30;

	public RaceLogicModifier(float regionMin, float regionMax) : base(regionMin, regionMax)
	{
		modType = ModifierType.RaceLogic;
	}

	public override bool UsesRandomSeed()
	{
		return false;
	}

	public override void PerformModification(SplineLandscape landscape)
	{
		ApplyPinToEnd(landscape);

		landscape.creationSettings.timeBetweenCheckpoints = timeBetweenCheckpoints;
		IEnumerable<SplineLandscape.Node> nodeRange = landscape.nodes.Where(n => n.pos.x >= regionMin && n.pos.x <= regionMax);
		float tailX = nodeRange.Last().pos.x;
		float finishLineX;
		float stepBackDist = 50f;
		// The start sits 50 units in from the first node plus regionMin; the finish target is 50
		// units before the region's last node.
		float startLineX = landscape.nodes.First().pos.x + regionMin + stepBackDist;
		finishLineX = tailX - stepBackDist;

		List<LandscapeItem> levelItems = landscape.Environment.items;
		LandscapeItem startLineTemplate = levelItems.Where(i => i.typeName == startItemName).FirstOrDefault();
		LandscapeItem checkpointTemplate = levelItems.Where(i => i.typeName == checkpointItemName).FirstOrDefault();
		LandscapeItem finishLineTemplate = levelItems.Where(i => i.typeName == finishItemName).FirstOrDefault();

		if (startLineTemplate == null || checkpointTemplate == null || finishLineTemplate == null)
		{
			Debug.Log("[Race Logic] Item not found in level environment template list");
			return;
		}
		
		// Example: with the start at 50, tailX 2000 and spacing 500, the items go at 50 (start),
		// 550 and 1050 (checkpoints), and 1550 (finish), because 1550 is at least 2000−500−50 =
		// 1450.
		for (float xpos = startLineX; xpos < tailX; xpos += distanceBetweenCheckpoints)
		{
			float time = landscape.GetTimeForX(xpos);
			LandscapeItem pickedTemplate;

			if (xpos == startLineX)
			{
				pickedTemplate = startLineTemplate;
			}
			else if (xpos >= tailX - distanceBetweenCheckpoints - stepBackDist)
			{
				pickedTemplate = finishLineTemplate;
			}
			else
			{
				pickedTemplate = checkpointTemplate;
			}

			// The item's x is a spline time and its y is the template's miny.
			LandscapeItemPlaced item = new LandscapeItemPlaced(new Vector2(time, pickedTemplate.miny), pickedTemplate);
			landscape.nodes[Mathf.FloorToInt(time)].items.Add(item);

			if (pickedTemplate == finishLineTemplate)
			{
				// The finish x is replaced by the placed item's world position, so the flat
				// stretch after it follows the real finish. If no finish is placed, it stays at
				// tailX−50.
				finishLineX = landscape.GetPosition(item.pos.x).x;
				break;
			}
        }

		// Set y position of nodes before start and after finish to be same as geometry before/after finish
        // This will clean up random nodes displacement at the beginning and end of the track

        IEnumerable<SplineLandscape.Node> nodesBeforeStart = landscape.nodes.Where(n => n.pos.x < (startLineX + (stepBackDist - 5f)));
		// Every node before startLineX+45 takes the height of the last of those nodes and gets
		// flat tangents, giving a level run-up.
		float settingY = nodesBeforeStart.Last().pos.y;
		foreach (SplineLandscape.Node n in nodesBeforeStart)
		{
			n.pos.y = settingY;
			n.inTangent = new Vector2(-4, 0);
			n.outTangent = new Vector2(4, 0);
		}
		
		// After finish
		IEnumerable<SplineLandscape.Node> nodesAfterFinish = landscape.nodes.Where(n => n.pos.x > (finishLineX - (stepBackDist - 5f)));
		// Likewise, every node past finishLineX−45 takes the first such node's height and flat
		// tangents.
		settingY = nodesAfterFinish.First().pos.y;
		foreach (SplineLandscape.Node n in nodesAfterFinish)
		{
			n.pos.y = settingY;
			n.inTangent = new Vector2(-4, 0);
			n.outTangent = new Vector2(4, 0);
		}
		
		base.PerformModification(landscape);
	}
}
