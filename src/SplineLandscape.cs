using UnityEngine;
using System.Collections.Generic;

using GarviRio;

/// <summary>
/// The track: a spline whose nodes carry the items placed on them. Saved inside level files, where
/// the environment is kept by name only and loaded again on first use.
/// </summary>
public class SplineLandscape
{
	public class Node : Spline.Node
	{
		public List<LandscapeItemPlaced> items = new List<LandscapeItemPlaced>();
		
		public Node(Vector2 pos) : base(pos)
		{
		}
	}
	
	public List<Node> nodes = new List<Node>();
	public LevelEditorSettings creationSettings;
	public string environmentName;
	
	private LevelEnvironment environment;
	private Spline spline = new Spline();
	
	public LevelEnvironment Environment
	{
		get
		{
			if (environment == null && environmentName != null)
			{
				LoadEnvironment(environmentName);
			}
			
			return environment;
		}
	}
	
	/// <summary>
	/// Reads Resources/Environments/environmentName; a missing one throws.
	/// </summary>
	public void LoadEnvironment(string environmentName)
	{
		this.environmentName = environmentName;
		
		TextAsset data = Resources.Load("Environments/" + environmentName) as TextAsset;
		environment = Serializer.Deserialize<LevelEnvironment>(data.text);
	}
	
	/// <summary>
	/// Spline's maths runs on the same node objects, so changes made through it land on this track.
	/// </summary>
	private Spline AsSpline()
	{
		spline.nodes.Clear();
		spline.nodes.AddRange(nodes);
		return spline;
	}
	
	public int GetNodeIndexAtX(float x)
	{
		return AsSpline().GetNodeIndexAtX(x);
	}
	
	public float GetTimeForX(float x)
	{
		return AsSpline().GetTimeForX(x);
	}
	
	public Vector2 GetPosition(float t)
	{
		return AsSpline().GetPosition(t);
	}
	
	public void SmoothTangents()
	{
		AsSpline().SmoothTangents();
	}
	
	/// <summary>
	/// Items whose spline time lies in [startT, endT), so neighbouring ranges share none.
	/// </summary>
	public List<LandscapeItemPlaced> GetItemsForRange(float startT, float endT)
	{
		List<LandscapeItemPlaced> result = new List<LandscapeItemPlaced>();
		
		foreach (Node node in nodes)
		{
			foreach (LandscapeItemPlaced item in node.items)
			{
				if (item.pos.x >= startT && item.pos.x < endT)
				{
					result.Add(item);
				}
			}
		}
		
		return result;
	}
}
