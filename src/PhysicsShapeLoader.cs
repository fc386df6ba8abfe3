/*
 * Copies the first polygon of a named body definition into this object's shape component in Awake.
 * It only searches bodies already in PhysicsLoader's registry, so the sheet must be loaded
 * earlier. The outline is closed by repeating its first point, and each point is divided by 200,
 * so (400, 200) becomes (2, 1).
 */
using UnityEngine;
using System.Collections.Generic;
using GarviRio.Physics;

public class PhysicsShapeLoader : MonoBehaviour {
	public string physicsDefName;

	void Awake() {

		PhysicsLoader.PhysicsBodyDef physicsDef = PhysicsLoader.GetPhysicsBodyDef(physicsDefName);

		if (physicsDef == null) {
			Debug.Log("PhysicsShapeLoader - Failed " + physicsDefName);
			return;
		}
		
		FSShapeComponent shape = GetComponent<FSShapeComponent>();
		if (shape == null) {
			Debug.Log("No shape found");
			return;
		}
		
		if (physicsDef.fixtures.Count > 0) {
			PhysicsLoader.PhysicsFixtureDef fixt = physicsDef.fixtures[0];
			PhysicsLoader.PhysicsPolygonDef polygon = fixt.polygons[0];
			List<Vector2> list = new List<Vector2>(polygon.points);
			list.Add(list[0]);
			shape.PolygonCoordinates = list.ToArray();
			for (int i = 0; i < shape.PolygonCoordinates.Length; i++) {
				shape.PolygonCoordinates[i] /= 200.0f;
			}
			
		}
	}
}
