using UnityEngine;

using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;

/// <summary>
/// The ground of one track range as a static Farseer body: a chain through points sampled every
/// step of spline time, raised by offset. Not a component, so its owner calls Destroy.
/// </summary>
public class SplineCollider
{
	private FSBody body;
	
	public SplineCollider(float offset, float step, SplineLandscape landscape, float startTime, float endTime)
	{
		Vertices vertices = new Vertices();
		
		for (float t = startTime; true; t = Mathf.Min(t + step, endTime))
		{
			Vector2 pos = landscape.GetPosition(t);
			vertices.Add(new FVector2(pos.x, pos.y + offset));
			
			if (t >= endTime) break;
		}
		
		body = BodyFactory.CreateBody(FSWorldComponent.PhysicsWorld);
		body.BodyType = BodyType.Static;
		FixtureFactory.AttachChainShape(vertices, body);
	}
	
	public void Destroy()
	{
		FSWorldComponent.PhysicsWorld.RemoveBody(body);
	}
}
