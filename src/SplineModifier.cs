/*
 * Adds the height of an editable spline to each landscape node in the region. Spline x 0 is placed
 * at the region's first node. The landscape's tangents are then resmoothed and the trailing nodes
 * realigned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GarviRio;

public class SplineModifier : LevelModifier
{
	public Spline spline = new Spline();

	public SplineModifier (float regionMin, float regionMax) : base(regionMin, regionMax)
	{
		modType = ModifierType.Spline;
		
		if (spline.nodes.Count == 0 || spline.nodes == null)
		{
			spline.nodes = new List<Spline.Node>();
			// The default spline is flat with evenly spaced control points. Region 0–80 gives an
			// interval of 10 and nodes at x 0 to 70.
			float interval = (regionMax - regionMin) / 8f;
			for (float x = regionMin; x < regionMax; x += interval)
			{
				spline.nodes.Add(new Spline.Node(new Vector2(x - regionMin, 0f)));
			}
		}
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
		float leftx = nodeRange.First().pos.x;
		
		foreach (SplineLandscape.Node node in nodeRange)
		{
			// Node x is made relative to the region's first node to match the spline's zero-based
			// x.
			float spec = spline.GetTimeForX(node.pos.x - leftx);
			Vector2 interpolated = spline.GetPosition(spec);
			node.pos.y += interpolated.y;
		}

		landscape.SmoothTangents();
		
		base.PerformModification(landscape);
	}

}
