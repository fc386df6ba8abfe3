using UnityEngine;
using System.Collections.Generic;

using GarviRio.Sprite;
using GarviRio.UI;

using System;

using Sprite = GarviRio.Sprite.Sprite;

/// <summary>
/// Builds landscape meshes from a SplineLandscape over a spline-parameter range [startT, endT].
/// </summary>
public class SplineLandscapeModel
{
	/// <summary>
	/// Both passes write into the same vertex list, so the fill vertices come first and the line's
	/// triangle indices continue from the running count.
	/// </summary>
	public static Mesh GenerateMeshComplete(float startT, float endT, float step, Sprite groundLine, Sprite groundFill, SplineLandscape landscape)
	{
		if (groundLine == null)
			Debug.LogError("GroundLine is null");
		
		if (groundFill == null)
			Debug.LogError("GroundFill is null");

		
		// segmentWidth must be > 0
		if (endT <= startT)
		{
			Debug.LogError("Segment width is zero!");
			return null;
		}

		List<Vector3> verts = new List<Vector3>();	// Mesh vertices
		List<Vector2> uvs = new List<Vector2>();	// Mesh uv coords
		List<int> tris = new List<int>();			// Mesh triangle indexes (as per the normal rules)
		int count = 0;								// Current vertex count
		
		Vector2 previous = landscape.GetPosition(startT - step) ;
		
		// Generate the fill mesh
		float height = 40;		// How far the background side of the spline should be displaced from the spline
		float zPos = 0;

		Vector2 uvMin = groundFill.uvMin;
		Vector2 uvMax = groundFill.uvMax;

		
		// Complete the fill mesh by submitting a solid block.
		
		for (float t = startT; true; t = Mathf.Min(t + (step * 2), endT))
		{
			Vector2 posOnSpline = landscape.GetPosition(t);
			Vector2 normal = Vector2.up;
			
			// The fill runs 40 units straight down from every sample, forming a solid block under
			// the curve.
			Vector3 vert1 = posOnSpline + (normal * (0-height));
			Vector3 vert2 = posOnSpline + (normal * 0);
			
			verts.Add(vert1);
			verts.Add(vert2);
			
			// Only the sprite's middle column is sampled, so the fill texture is stretched along
			// the curve rather than tiled.
			float xUv = (uvMin.x + uvMax.x) * 0.5f;
			float yUv1 = uvMin.y;
			float yUv2 = uvMax.y;
			uvs.Add(new Vector2(xUv, 1 - yUv2));
			uvs.Add(new Vector2(xUv, 1 - yUv1));
			
			// Adjust the counter as we've added 2 new verts
			count+=2;
			
			// The first sample has no earlier pair, so each quad joins the previous two vertices
			// to the current two.
			if (t != startT)
			{
				tris.Add(count - 4);
				tris.Add(count - 3);
				tris.Add(count - 2);
				
				tris.Add(count - 3);
				tris.Add(count - 1);
				tris.Add(count - 2);
				
				if (t >= endT) break;
			}
		}

		// Generate the foreground mesh, which is basically the same as the background mesh
		// except it has different vertices.
		
		height = 0.8f;		// How far the background side of the spline should be displaced from the spline
		float depth = 0.3f;
		float zDepth = -0.1f;
		
		uvMin = groundLine.uvMin;
		uvMax = groundLine.uvMax;

		// Sampling one step before startT gives the first segment a direction.
		previous = landscape.GetPosition(startT - step);
		
		for (float t = startT; t <= endT + step; t = Mathf.Min((t) + step, endT))
		{
			Vector2 posOnSpline = landscape.GetPosition(t);
			// Tangent direction from the previous sample; perpend is rotated 90 degrees
			// counter-clockwise from it, so the strip follows slopes.
			Vector2 direction = (posOnSpline - previous).normalized;
			Vector2 perpend = new Vector2(-direction.y, direction.x);
			
			// The strip spans from 0.3 units above the curve to 0.5 below it along the
			// perpendicular (0.8 units wide) and sits 0.1 toward the camera.
			Vector3 vert1 = posOnSpline + (perpend * (depth - height));
			Vector3 vert2 = posOnSpline + (perpend * depth);
			
			vert1.z += zDepth;
			vert2.z += zDepth;
			
			previous = posOnSpline;

			verts.Add(vert1);
			verts.Add(vert2);
			
			uvs.Add(new Vector2((uvMin.x + uvMax.x) * 0.5f, 1 - uvMax.y));
			uvs.Add(new Vector2((uvMin.x + uvMax.x) * 0.5f, 1 - uvMin.y));
			
			count+=2;
			
			// First(0) time around, now that we have a count of 2 or more, we have
			// verts to construct a triangle
			if (t != startT)
			{
				tris.Add(count - 4);
				tris.Add(count - 3);
				tris.Add(count - 2);
				
				tris.Add(count - 3);
				tris.Add(count - 1);
				tris.Add(count - 2);
				
				// One we reach the end, we want to exit...
				if (t >= endT) break;
			}
		}
		
		Mesh mesh = new Mesh();
		mesh.Clear();
		mesh.vertices = verts.ToArray();
		mesh.uv = uvs.ToArray();
		
		// This function will flatten the List<> to an array
		mesh.triangles = tris.ToArray();
		
		return mesh;
	}
	
	public static Mesh GenerateItems(float startT, float endT, SplineLandscape landscape, bool forcePrefabSprites, bool behindItems, GameObject target)
	{
		List<Vector3> verts = new List<Vector3>();	// Mesh vertices
		List<Vector2> uvs = new List<Vector2>();	// Mesh uv coords
		List<int> tris = new List<int>();			// Mesh triangle indexes (as per the normal rules)
		int vertCount = 0;								// Current vertex count
		
		// Get all items relevant for this region
		List<LandscapeItemPlaced> items = landscape.GetItemsForRange(startT, endT);
		
		foreach (LandscapeItemPlaced placed in items)
		{
			// Get the actual landscape item being placed
			LandscapeItem prefab = landscape.Environment.FindItemTemplate(placed);
			
			// Items with z of zero or more belong to the behind pass; negative z belongs to the
			// in-front pass.
			if ((prefab.z >= 0) != behindItems) continue;
			
			Vector2 pos = landscape.GetPosition(placed.pos.x) - prefab.centre;
			
			pos.y += placed.pos.y;
			
			// Z Pos
			float zPos = prefab.z;
			
			// Item has a prefab
			GameObject instance = prefab.Prefab;
			
			if (instance != null)
			{
				// Item has not been instantiated yet, do it now...
				if (!placed.generated)
				{
					GameObject itemInstance = MonoBehaviour.Instantiate(instance, new Vector3(pos.x, pos.y, 0), Quaternion.identity) as GameObject;
					
					itemInstance.transform.parent = target.transform;
					
					placed.generated = true;
					
					if (forcePrefabSprites)
					{
						foreach (WorldSprite instanceSprite in itemInstance.GetComponentsInChildren<WorldSprite>())
						{
							instanceSprite.Create();
						}
					}
					
					// The stored rotation is an angle in degrees about z.
					if (placed.rotation != 0)
						itemInstance.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, placed.rotation));
				}
			}
			// Item is a sprite-on-a-mesh
			else
			{
				
				Sprite sprite = prefab.Sprite;
				
				if (sprite == null)
				{
					Debug.LogError("Sprite " + prefab.spritename + " not found for item template " + prefab.typeName);
					continue;
				}

				// size is a half-extent: the quad spans twice size on each axis around pos.
				verts.Add(new Vector3(pos.x - prefab.size.x, pos.y - prefab.size.y, zPos));
				verts.Add(new Vector3(pos.x + prefab.size.x, pos.y - prefab.size.y, zPos));
				verts.Add(new Vector3(pos.x + prefab.size.x, pos.y + prefab.size.y, zPos));
				verts.Add(new Vector3(pos.x - prefab.size.x, pos.y + prefab.size.y, zPos));
				
				uvs.Add(new Vector2(sprite.uvMin.x, 1 - sprite.uvMax.y));
				uvs.Add(new Vector2(sprite.uvMax.x, 1 - sprite.uvMax.y));
				uvs.Add(new Vector2(sprite.uvMax.x, 1 - sprite.uvMin.y));
				uvs.Add(new Vector2(sprite.uvMin.x, 1 - sprite.uvMin.y));
				
				// Two triangles per quad, wound 0-2-1 and 2-0-3.
				tris.Add(vertCount+0); tris.Add(vertCount+2); tris.Add(vertCount+1);
				tris.Add(vertCount+2); tris.Add(vertCount+0); tris.Add(vertCount+3);
				
				vertCount+=4;
			}
		}
		
		Mesh mesh = new Mesh();
		mesh.Clear();
		mesh.vertices = verts.ToArray();
		mesh.uv = uvs.ToArray();
		
		// This function will flatten the List<> to an array
		mesh.triangles = tris.ToArray();
		
		return mesh;
	}
}
