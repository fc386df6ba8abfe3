/*
 * Raises each node in the modifier's region in proportion to its distance from the region's first
 * node. The base class then moves the nodes after the region by the same step, so the slope joins
 * the rest of the track.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class InclineModifier : LevelModifier
{
	public float incline = 0.1f;
	
	public InclineModifier (float regionMin, float regionMax) : base(regionMin, regionMax)
	{
		modType = ModifierType.Incline;
	}

	public override void PerformModification(SplineLandscape landscape)
	{
		ApplyPinToEnd(landscape);

		IEnumerable<SplineLandscape.Node> nodeRange = landscape.nodes.Where( n => n.pos.x >= regionMin && n.pos.x <= regionMax);
		float leftx = nodeRange.First().pos.x;
		
		foreach (SplineLandscape.Node n in nodeRange)
		{
			float diff = n.pos.x - leftx;
			// With incline 0.1, a node 30 units right of leftx rises by 3, and the first node in
			// the region does not move.
			n.pos.y += diff * incline;
		}
		
		base.PerformModification(landscape);
	}

}
