/*
 * Builds collision fixtures for this object's Farseer body from a named shape in a physics sheet.
 * On its first Update it loads the sheet and takes the first polygon of the shape's first fixture.
 * It closes and scales that polygon, splits it into convex pieces by ear clipping and adds one
 * polygon fixture per piece. Last it sets the collision filter and resets mass.
 */
using UnityEngine;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;

namespace GarviRio.Physics {
    [RequireComponent(typeof(FSBodyComponent))]
    public class WorldPhysicsObject : MonoBehaviour {
	    public string sheetName = "Global";
		public string shapeName;
		public float density = 1.0f;
		public float friction = 0.75f;
		public float scale = 0.05f;
	    public Category collisionCategories = Category.Cat1;
        public Category collideswith = Category.All;
		
		bool initialised;
		
		void Awake () { initialised = false; }
		
		void Update () {
			if (initialised) return;
            // Set before any early return, so a missing name or bad shape is tried once, not every
            // frame.
            initialised = true;
			if (string.IsNullOrEmpty(sheetName) || string.IsNullOrEmpty(shapeName)) return;
			
			PhysicsLoader.LoadFromResource(sheetName);
			PhysicsLoader.PhysicsBodyDef bodyDef = PhysicsLoader.GetPhysicsBodyDef(shapeName);
			FarseerPhysics.Dynamics.FSBody body = GetComponent<FSBodyComponent>().PhysicsBody;
			body.FixedRotation = false;
			body.Friction = friction;

			// FIXTURES
			if (bodyDef == null) {
				Debug.LogError("Bad physics shape");
				return;
			}
			PhysicsLoader.PhysicsFixtureDef fixture = bodyDef.fixtures[0];
			PhysicsLoader.PhysicsPolygonDef polygon = fixture.polygons[0];
			if (polygon == null || fixture == null) {
				Debug.LogError("Bad physics shape");
				return;
			}

			// POINTS
			List<Vector2> points = new List<Vector2>(polygon.points);
			Vector2 anchorpoint = Vector2.zero;
			
			// Repeats the first point to close the outline before decomposition.
			points.Add(points[0]);
			
			for (int i = 0; i < points.Count; i++) {
				// With scale 0.05 a sheet point (40, 20) becomes (2, 1).
				points[i] *= scale;
			}
			
            FarseerPhysics.Common.Vertices vertices = new FarseerPhysics.Common.Vertices();
            foreach (Vector2 v in points) {
                Microsoft.Xna.Framework.FVector2 v0 = new Microsoft.Xna.Framework.FVector2(v.x + anchorpoint.x, v.y + anchorpoint.y);
                vertices.Add(v0);
            }

            List<FarseerPhysics.Common.Vertices> decomposedVertices = FarseerPhysics.Common.Decomposition.EarclipDecomposer.ConvexPartition(vertices);

            // create fixture group
    	    foreach (FarseerPhysics.Common.Vertices vs in decomposedVertices) {
    	        FarseerPhysics.Collision.Shapes.PolygonShape ps = new FarseerPhysics.Collision.Shapes.PolygonShape(vs, 1f);
    	        ps.Density = density;
    	        body.CreateFixture(ps);
    	    }

	    	body.FixedRotation = false;
			body.Friction = friction;
		    body.CollisionCategories = collisionCategories;
    		body.CollidesWith = collideswith;
    		// Recomputes mass from the densities of the fixtures just added.
    		body.ResetMassData();
    		body.ResetDynamics();
		}
	}
}
