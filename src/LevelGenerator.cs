using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using GarviRio;

/// <summary>
/// Builds tracks from LevelEditorSettings and their scenery from SplineLandscapeSegments. The mesh
/// settings given to CreateLevel are kept for later GenerateLandscapeItems calls.
/// </summary>
public class LevelGenerator
{
	private float meshStep = 0.01f;
	private int segmentWidth = 200;
	private float itemStep = 0.1f;
	
	private GameObject landscapeObject;
	
	/// <summary>
	/// Lays flat nodes nodeSpacing apart over the settings' track length, runs the settings'
	/// enabled modifiers in order, and builds the scenery when autoGenerateMesh is set. The
	/// returned definition carries the settings' header fields.
	/// </summary>
	public LevelDefinition<SplineLandscape> CreateLevel(string levelName, float meshStep, float nodeSpacing, int segmentWidth, float itemStep, SplineLandscape landscape)
	{
		this.meshStep = meshStep;
		this.segmentWidth = segmentWidth;
		this.itemStep = itemStep;
		
		LevelEditorSettings settings = LevelEditorSettings.Instance;
		
		landscape.creationSettings = settings;
		landscape.nodes = new List<SplineLandscape.Node>();
		for (float x = 0; x <= settings.trackLengthInMetres; x += nodeSpacing)
		{
			landscape.nodes.Add(new SplineLandscape.Node(new Vector2(x, 0)));
		}
		
		foreach (LevelModifier modifier in settings.modifiers.Where(m => m.enabled))
		{
			modifier.PerformModification(landscape);
		}
		
		if (settings.autoGenerateMesh)
		{
			GenerateLandscapeItems(landscape);
		}
		
		return new LevelDefinition<SplineLandscape>()
		{
			name = levelName,
			description = settings.levelDescription,
			sort = settings.levelSort,
			tier = settings.levelTier,
			cost = settings.levelCost,
			level = landscape
		};
	}
	
	/// <summary>
	/// Replaces the scenery with one segment per segmentWidth of track, each with its ground mesh
	/// (and collider in a game), the items behind it and the items in front.
	/// </summary>
	public void GenerateLandscapeItems(SplineLandscape landscape)
	{
		if (landscapeObject != null)
		{
			GameObject.Destroy(landscapeObject);
		}
		
		landscapeObject = new GameObject("Landscape");
		
		float startX = landscape.nodes.First().pos.x;
		float endX = landscape.nodes.Last().pos.x;
		
		for (float minX = startX; minX < endX; minX += segmentWidth)
		{
			float maxX = Mathf.Min(minX + segmentWidth, endX);
			
			GameObject segmentObject = new GameObject("Segment", typeof(SplineLandscapeSegment));
			segmentObject.transform.parent = landscapeObject.transform;
			
			SplineLandscapeSegment segment = segmentObject.GetComponent<SplineLandscapeSegment>();
			segment.Generate(minX, maxX, meshStep, false, landscape, landscape.Environment);
			segment.GenerateItems(minX, maxX, itemStep, false, true, landscape, landscape.Environment);
			segment.GenerateItems(minX, maxX, itemStep, false, false, landscape, landscape.Environment);
		}
	}
}
