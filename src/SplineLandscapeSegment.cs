using UnityEngine;

using GarviRio;
using GarviRio.Sprite;

/// <summary>
/// SplineLandscape segment, covering a range of the world scenery spline.
/// </summary>
public class SplineLandscapeSegment : MonoBehaviour
{
	public float minX;
	public float maxX;
	
	private SplineCollider splineCollider;
	
	/// <summary>
	/// Generate the specified minX, maxX and landscape.
	/// </summary>
	/// <param name='minX'>
	/// Minimum x.
	/// </param>
	/// <param name='maxX'>
	/// Max x.
	/// </param>
	/// <param name='step'>
	/// Step.
	/// </param>
	/// <param name='forcePrefabSprites'>
	/// Forces creation of prefab sprites.
	/// </param>
	/// <param name='landscape'>
	/// Landscape.
	/// </param>
	public void Generate(float minX, float maxX, float step, bool forcePrefabSprites, SplineLandscape landscape, LevelEnvironment environment)
	{
		if (environment == null) return;
		
		MeshRenderer renderer = gameObject.AddComponent<MeshRenderer>();
		MeshFilter filter = gameObject.AddComponent<MeshFilter>(); 

		renderer.material = environment.SpriteSheet.Material;
		
		this.minX = minX;
		this.maxX = maxX;
		
		// The range is converted from world x to spline parameter, because the mesh and collider
		// are sampled by parameter.
		float startTime = landscape.GetTimeForX(minX);
		float endTime = landscape.GetTimeForX(maxX);

		// Generate the first mesh (actual landscape)
		filter.sharedMesh = SplineLandscapeModel.GenerateMeshComplete(startTime, endTime, step, 
			environment.GroundLineSprite, environment.GroundFillSprite, landscape);
		
		// Create a spline collider if this is a game context
		if (FSWorldComponent.instance != null)
		{
			splineCollider = new SplineCollider(0.0f, 0.25f, landscape, startTime, endTime);
		}
		
	}
	
	/// <summary>
	/// Generates the items.
	/// </summary>
	/// <param name='minX'>
	/// Minimum x.
	/// </param>
	/// <param name='maxX'>
	/// Max x.
	/// </param>
	/// <param name='step'>
	/// Step.
	/// </param>
	/// <param name='forcePrefabSprites'>
	/// Forces creation of the sprites on instantiated prefabs.
	/// </param>
	/// <param name='behindItems'>
	/// Are the items drawn behind this spline?
	/// </param>
	/// <param name='landscape'>
	/// Landscape.
	/// </param>
	public void GenerateItems(float minX, float maxX, float step, bool forcePrefabSprites, bool behindItems, SplineLandscape landscape, LevelEnvironment environment)
	{
		// If this landscape is non existent, don't bother going any further...

		if (environment == null) return;
		
		string name = "Items";
		if (!behindItems) name = "InFrontItems";

		GameObject itemsPanel = new GameObject(name);
		itemsPanel.transform.parent = gameObject.transform;

		MeshRenderer renderer = itemsPanel.AddComponent<MeshRenderer>();
		MeshFilter filter = itemsPanel.AddComponent<MeshFilter>(); 
		
		renderer.material = environment.ItemsSpriteSheet.Material;
		
		this.minX = minX;
		this.maxX = maxX;
		
		float startTime = landscape.GetTimeForX(minX);
		float endTime = landscape.GetTimeForX(maxX);

		// Generate the items mesh
		filter.sharedMesh = SplineLandscapeModel.GenerateItems(startTime, endTime, landscape, forcePrefabSprites, behindItems, itemsPanel);
	}
	
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	public void OnDestroy()
	{
		// The collider is not a component, so it has to be released by hand when the segment goes
		// away.
		if (splineCollider != null)
		{
			splineCollider.Destroy();
		}
		
		// The ground and item meshes were made for this segment alone.
		foreach (MeshFilter filter in GetComponentsInChildren<MeshFilter>())
		{
			if (filter.gameObject == gameObject || filter.transform.parent == transform)
			{
				Destroy(filter.sharedMesh);
			}
		}
	}
	
}
