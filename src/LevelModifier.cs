/*
 * Base class for landscape modifiers; it holds the region bounds, the seed and the shared flags. A
 * subclass seeds the random generator if it uses one, pins regionMax, and changes nodes whose x
 * lies in [regionMin, regionMax]. It then calls base.PerformModification, which pins again and
 * shifts the nodes past the region so the terrain stays continuous. FactoryCreate turns a
 * ModifierType into the matching subclass.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class LevelModifier
{
	public ModifierType ModType
	{
		get
		{
			return modType;
		}
	}

	public enum ModifierType
	{
		None,
		Incline,
		RandomDisplace,
		PerlinNoise,
		Spline,
		ItemPlacement,
		RaceLogic,
		PickupPlacement,
		ItemManualPlacement
	};
	/// <summary>
	/// Each subclass constructor overwrites this, so ModType reports the concrete kind.
	/// </summary>
	protected ModifierType modType = ModifierType.None;

	public bool enabled = true;
	public bool expanded = true;
	public float regionMin = 0;
	public float regionMax = float.PositiveInfinity;
	public bool displaceTrailingNodes = true;
	public bool pinToLevelEnd = true;
	public int randomSeed = 0;

	public LevelModifier(float regionMin, float regionMax)
	{
		this.enabled = true;
		this.displaceTrailingNodes = true;
		this.pinToLevelEnd = true;
		this.regionMin = regionMin;
		this.regionMax = regionMax;
		// Each new modifier draws its own seed from Unity's global generator; the int overload
		// never returns int.MaxValue.
		this.randomSeed = Random.Range(int.MinValue, int.MaxValue);
	}

	public virtual bool UsesRandomSeed()
	{
		return false;
	}

	/// <summary>
	/// Setting Random.seed resets Unity's global generator, so the same seed replays the same
	/// sequence. Modifiers whose UsesRandomSeed returns false leave the generator as it is.
	/// </summary>
	protected void SeedRandomGenerator()
	{
		if (UsesRandomSeed())
		{
			Random.seed = randomSeed;
		}
	}

	/// <summary>
	/// With pinning on, regionMax becomes the track length, so the region reaches the level's end.
	/// Calling this again gives the same result.
	/// </summary>
	protected void ApplyPinToEnd(SplineLandscape landscape)
	{
		if (landscape == null || landscape.creationSettings == null)
		{
			return;
		}

		if (pinToLevelEnd)
		{
			regionMax = landscape.creationSettings.trackLengthInMetres;
		}
	}

	public virtual void PerformModification(SplineLandscape landscape)
	{
		ApplyPinToEnd(landscape);

		// Example: the last node in the region has y 12 and the first node after it has y 5, so
		// diff is 7 and every node past regionMax rises by 7, closing the gap.
		if (displaceTrailingNodes)
		{
			IEnumerable<SplineLandscape.Node> headNodes = landscape.nodes.Where(n => n.pos.x >= regionMin && n.pos.x <= regionMax);
			IEnumerable<SplineLandscape.Node> tailNodes = landscape.nodes.Where(n => n.pos.x > regionMax);
			// First and Last take the nodes in list order, so this treats the nodes as sorted by
			// x.
			if (tailNodes.Count() > 0)
			{
				float diff = headNodes.Last().pos.y - tailNodes.First().pos.y;
				foreach (SplineLandscape.Node n in tailNodes)
				{
					n.pos.y += diff;
				}
			}
		}
	}

	public static LevelModifier FactoryCreate(LevelModifier.ModifierType type, float regionMin, float regionMax)
	{
		switch (type)
		{
		case LevelModifier.ModifierType.Incline:
			return new InclineModifier(regionMin, regionMax);
		case LevelModifier.ModifierType.RandomDisplace:
			return new RandomDisplaceModifier(regionMin, regionMax);
		case LevelModifier.ModifierType.Spline:
			return new SplineModifier(regionMin, regionMax);
		case LevelModifier.ModifierType.PerlinNoise:
			return new PerlinNoiseModifier(regionMin, regionMax);
		case LevelModifier.ModifierType.ItemPlacement:
			return new ItemPlacementModifier(regionMin, regionMax);
		case LevelModifier.ModifierType.RaceLogic:
			return new RaceLogicModifier(regionMin, regionMax);
		case LevelModifier.ModifierType.PickupPlacement:
			return new PickupPlacementModifier(regionMin, regionMax);
        case LevelModifier.ModifierType.ItemManualPlacement:
			return new ItemManualPlacementModifier(regionMin, regionMax);
		// None, and any value not listed, yields a plain LevelModifier, which only realigns the
		// trailing nodes.
		default:
			return new LevelModifier(regionMin, regionMax);
		}
	}
}
