/*
 * Lets any code queue timed wire spheres and line vectors that one scene object draws as Unity
 * gizmos, including in edit mode. The static draw calls add shapes to a list owned by a lazily
 * created instance. Each OnDrawGizmos pass draws every queued shape, subtracts Time.deltaTime from
 * its remaining time and drops any at or below zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GarviRio
{
	[ExecuteInEditMode]
	public class ImmediateGizmos : MonoBehaviour
	{
		static ImmediateGizmos _instance;
		
		static ImmediateGizmos Instance
		{
			get
			{
				if(_instance != null)
					return _instance;
				
				// Reached only when no instance is cached, so every ImmediateGizmos found in the
				// scene is destroyed with its GameObject before a fresh one is made.
				var existingGizmos = GameObject.FindObjectsOfType(typeof(ImmediateGizmos)) as ImmediateGizmos[];
				
				if(existingGizmos != null)
				{
					// Ensure any duplicates are removed
					foreach(ImmediateGizmos g in existingGizmos)
						GameObject.DestroyImmediate(g.gameObject);
				}

				// Create a new Gizmo Manager
				GameObject gizmoObject = new GameObject("ImmediateGizmos", typeof(ImmediateGizmos));
				_instance = gizmoObject.GetComponent<ImmediateGizmos>();
				
				return _instance;
			}
		}
		
		// Gizmo storage
		enum Shape
		{
			Sphere,
			Vector
		};
		
		class GizmoShape
		{
			Shape shape;
			Vector3 position;
			Vector3 size;
			Color color;
			public float displayTimeRemaining;
			
			public GizmoShape(Shape shape, Vector3 position, Vector3 size, Color color, float time)
			{
				this.shape = shape;
				this.position = position;
				this.color = color;
				displayTimeRemaining = time;
				this.size = size;
			}
		
			public void Draw()
			{
				Gizmos.color = color;
				switch(shape)
				{
				case Shape.Sphere:
					// The sphere's radius travels in size.x; DrawWireSphere leaves y and z at
					// zero.
					Gizmos.DrawWireSphere(position, size.x);
					break;
				case Shape.Vector:
					Gizmos.DrawLine(position, position + size);
					break;
				default:
					break;
				}
			}
		}
		
		// Stores current Gizmos
		List<GizmoShape> _gizmoList;
		
		static List<GizmoShape> GizmoList
		{
			get
			{
				if(Instance._gizmoList == null)
				{
					Instance._gizmoList = new List<GizmoShape>();
				}
				
				return Instance._gizmoList;
			}
		}

		public static void DrawWireSphere(Vector3 position, float radius, Color color, float timeToDisplay)
		{
			GizmoList.Add(new GizmoShape(Shape.Sphere, position, new Vector3(radius, 0, 0), color, timeToDisplay));
		}
		
		public static void DrawVector(Vector3 position, Vector3 vector, Color color, float timeToDisplay)
		{
			GizmoList.Add(new GizmoShape(Shape.Vector, position, vector, color, timeToDisplay));
		}
		
		protected void OnDrawGizmos()
		{
			List<GizmoShape> removeShapes = new List<GizmoShape>();
			
			// draw gizmos, adjusting the display time, and building a list of gizmos to remove
            foreach (GizmoShape gizmo in GizmoList)
			{
                gizmo.Draw();
                // Time only runs down on gizmo draw passes, so a shape with timeToDisplay 0 is
                // drawn exactly once.
                gizmo.displayTimeRemaining -= Time.deltaTime;

                if (gizmo.displayTimeRemaining <= 0)
                    removeShapes.Add(gizmo);
			}

            // remove any expired gizmos
			foreach(GizmoShape s in removeShapes)
			{
				GizmoList.Remove(s);
			}
		}
	}
}
