/*
 * Builds a height spline from one or more layered random passes and adds its y values to the
 * landscape nodes in the region. Each pass places random-height nodes one wavelength apart, adds
 * the previous pass's height at the same x, and then smooths its tangents. The combined spline is
 * applied with its x origin at the region's first node; then the landscape's tangents are
 * resmoothed and the base class realigns the trailing nodes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GarviRio;
using System.Linq;

public class PerlinNoiseModifier : LevelModifier
{
	[System.Serializable]
	public class PerlinPass
	{
		[System.Serializable]
		public class PerlinData
		{
			public float minAmplitude = -10;
			public float maxAmplitude = 10;
			public float waveLength = 50;
					
			public PerlinData()
			{
			}

			/// <summary>
			/// Copy constructor that copies all three values.
			/// </summary>
			public PerlinData(PerlinData source)
			{
				minAmplitude = source.minAmplitude;
				maxAmplitude = source.maxAmplitude;
				waveLength = source.waveLength;
			}
		}

		public List<PerlinData> dataPoints = new List<PerlinData>();

		public PerlinPass()
		{
		}

		public PerlinPass(float minAmplitude, float maxAmplitude, float waveLength)
		{
			dataPoints = new List<PerlinData>();
			dataPoints.Add(new PerlinData { minAmplitude = minAmplitude, maxAmplitude = maxAmplitude, waveLength = waveLength });
		}

		/// <summary>
		/// Builds a finer pass by dividing every amplitude and wavelength by divisor. With divisor
		/// 2, a range of -10 to 10 with wavelength 50 becomes -5 to 5 with wavelength 25.
		/// </summary>
		public PerlinPass(PerlinPass higherPass, float divisor)
		{
			dataPoints = new List<PerlinData>();
			foreach (PerlinData data in higherPass.dataPoints)
			{
				dataPoints.Add(new PerlinData { minAmplitude = data.minAmplitude / divisor, maxAmplitude = data.maxAmplitude / divisor, waveLength = data.waveLength / divisor });
			}
		}

		/// <summary>
		/// A single entry is returned as it is; otherwise the first two entries are blended and any
		/// later ones are ignored. Mathf.Lerp clamps interpolate to 0–1. minAmplitude -10 and -20
		/// at 0.5 gives -15.
		/// </summary>
		public PerlinData GetDataPoint(float interpolate)
		{
			if (dataPoints.Count == 1)
			{
				return dataPoints[0];
            }

			PerlinData minData = dataPoints[0];
			PerlinData maxData = dataPoints[1];

			return new PerlinData
			{
				minAmplitude = Mathf.Lerp(minData.minAmplitude, maxData.minAmplitude, interpolate),
				maxAmplitude = Mathf.Lerp(minData.maxAmplitude, maxData.maxAmplitude, interpolate),
				waveLength = Mathf.Lerp(minData.waveLength, maxData.waveLength, interpolate)
			};
        }
    }

	public List<PerlinPass> passes = new List<PerlinPass>();
	
	public PerlinNoiseModifier (float regionMin, float regionMax) : base(regionMin, regionMax)
	{
		modType = ModifierType.PerlinNoise;
	}
	
	public override bool UsesRandomSeed()
	{
		return true;
	}
	
	public override void PerformModification(SplineLandscape landscape)
	{
		ApplyPinToEnd(landscape);
		Spline perlinSpline = CalculatePerlinSpline();
		ApplySplineModification(perlinSpline, landscape);

		base.PerformModification(landscape);
	}
	
	public Spline CalculatePerlinSpline()
	{
		Spline spline = null;
		foreach (PerlinPass p in passes)
		{
			// Passes are chained, so each one stacks on the spline built so far; with no passes
			// the result is null.
			spline = CalculatePerlinPass(p, spline);
		}
		return spline;
	}
	
	public Spline CalculatePerlinPass(PerlinPass pass, Spline baseSpline)
	{
		// Reseeding for each pass makes every pass restart the same random sequence.
		SeedRandomGenerator();
		Spline fullResult = new Spline();
		fullResult.nodes = new List<Spline.Node>();
		
		float interpolant = 0;
		PerlinPass.PerlinData data = pass.GetDataPoint(interpolant);
		float spacing = data.waveLength;
		// Running to regionMax plus one spacing puts the last node at or beyond regionMax. With
		// wavelength 50 over 0–200, the nodes sit at 0, 50, 100, 150 and 200.
		for (float x = regionMin; x < (regionMax + spacing); x += spacing)
		{
			// Spline x is measured from regionMin, so the spline starts at 0.
			Vector2 nodePos = new Vector2(x - regionMin, Random.Range(data.minAmplitude, data.maxAmplitude));
			if (baseSpline != null)
			{
				nodePos.y += baseSpline.GetYValue(nodePos.x);
			}

			fullResult.nodes.Add(new Spline.Node(nodePos));

			// The blend for the next spacing is taken at the node just placed, so the wavelength
			// follows the region position as x advances.
			interpolant = (x - regionMin) / (regionMax - regionMin);
			data = pass.GetDataPoint(interpolant);
			spacing = data.waveLength;
		}
		
		fullResult.SmoothTangents();
		return fullResult;
	}

	public void ApplySplineModification(Spline spline, SplineLandscape landscape)
	{
		// No spline (no passes) or fewer than two nodes means nothing to interpolate.
		if (spline == null || spline.nodes == null || spline.nodes.Count < 2)
		{
			return;
		}

		IEnumerable<SplineLandscape.Node> nodeRange = landscape.nodes.Where( n => n.pos.x >= regionMin && n.pos.x <= regionMax);
		float leftx = nodeRange.First().pos.x;
		
		foreach (SplineLandscape.Node node in nodeRange)
		{
			// Subtracting leftx lines spline x 0 up with the first node in the region.
			float time = spline.GetTimeForX(node.pos.x - leftx);
			Vector2 interpolated = spline.GetPosition(time);
			node.pos.y += interpolated.y;
		}

		landscape.SmoothTangents();
	}
	
	/// <summary>
	/// Shifts and XORs x, mixes it with fixed constants and the seed, and masks the result to 31
	/// non-negative bits. Dividing by 2^30 and subtracting from 1 gives a value in (-1, 1].
	/// </summary>
	public float GeneratePerlinRandom(int x, int seed)
	{
		x = (x << 13) ^ x;
		return (1.0f - ( (x * (x * x * 15731 + 789221) + seed) & 0x7fffffff) / 1073741824.0f);
	}
}
