/*
 * Adds a separate random offset between minDisplacment and maxDisplacment to the height of each
 * node in the region. It draws from the seeded generator, so a seed repeats the same bumps, and
 * then the base class realigns the trailing nodes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class RandomDisplaceModifier : LevelModifier
{
	public float minDisplacment = -1;
	public float maxDisplacment = 1;
	
	public RandomDisplaceModifier (float regionMin, float regionMax) : base(regionMin, regionMax)
	{
		modType = ModifierType.RandomDisplace;
	}
	
	public override bool UsesRandomSeed()
	{
		return true;
	}
	
	public override void PerformModification(SplineLandscape landscape)
	{
		ApplyPinToEnd(landscape);

		SeedRandomGenerator();

		IEnumerable<SplineLandscape.Node> nodeRange = landscape.nodes.Where( n => n.pos.x >= regionMin && n.pos.x <= regionMax);
		float leftx = nodeRange.First().pos.x;
		foreach (SplineLandscape.Node n in nodeRange)
		{
			n.pos.y += Random.Range(minDisplacment, maxDisplacment);
		}
		
		base.PerformModification(landscape);
	}
	
}
