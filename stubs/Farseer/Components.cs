// Stand-in for the Farseer Unity port's glue components (global namespace): the world, body and shape components.
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using UnityEngine;

public class FSWorldComponent : MonoBehaviour
{
	public static FSWorldComponent instance;

	public static World PhysicsWorld { get; private set; }

	void Awake()
	{
		instance = this;
		PhysicsWorld = new World();
	}
}

public class FSBodyComponent : MonoBehaviour
{
	FSBody body;

	// Made on first use in the world of FSWorldComponent.
	public FSBody PhysicsBody
	{
		get
		{
			if (body == null) body = BodyFactory.CreateBody(FSWorldComponent.PhysicsWorld);
			return body;
		}
	}
}

public class FSShapeComponent : MonoBehaviour
{
	public Vector2[] PolygonCoordinates;
}
