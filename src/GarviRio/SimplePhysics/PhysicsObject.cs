/*
 * Gives an object simple kinematic motion in fixed steps, plus overlap tests on the horizontal XZ
 * plane. Each FixedUpdate damps the velocity by friction, clamps it to terminalVelocity and moves
 * the transform by it. Static objects, and any PhysicsTimeScale at or below zero, skip that step.
 * The overlap tests ignore height.
 */
using UnityEngine;

namespace GarviRio.SimplePhysics {
	public class PhysicsObject : MonoBehaviour {
        /// <summary>
        /// Only compared with zero: it pauses motion but does not scale speed.
        /// </summary>
        public static float PhysicsTimeScale = 1f;

		public enum Shape { Circle, Box };

		public Shape shape = Shape.Circle;
		public Vector3 size = new Vector3(1f, 1f, 1f);
		public float terminalVelocity = 10f;
		public float friction = 0.95f;
		public bool isStatic = false;
		
		protected Vector3 _velocity;
		/// <summary>
		/// The setter stores the value as given; SetVelocity also clamps it.
		/// </summary>
		public Vector3 Velocity {
			get { return _velocity; }
			set { _velocity = value; }
		}

		protected void FixedUpdate() {
			if (isStatic || PhysicsTimeScale <= 0f) return;
			Vector3 orgPos = transform.position;
			_velocity *= friction;
			// Speed 20 becomes 19 after friction 0.95, then is clamped to 10.
			ClampVelocity(terminalVelocity);
			transform.position = orgPos + _velocity * Time.fixedDeltaTime;
		}

		public void OnDrawGizmos() {
			Gizmos.color = Color.magenta;
			switch (shape) {
				case Shape.Circle:
					Utilities.DrawCircleGizmo(transform.position, size.x);
					break;
				case Shape.Box:
					Gizmos.DrawWireCube(transform.position, size);
					break;
			}
        }
		
		public void SetVelocity(Vector3 velocity) {
			_velocity = velocity;			
			ClampVelocity(terminalVelocity);
		}
		
		[ContextMenu("Test Bump XZ")]
		public void TestBumpXZ() {
			if (!isStatic) {
				float r = 10f;
				_velocity += new Vector3(Random.Range(-r, r), 0f, Random.Range(-r,r));
			}
		}

		protected void ClampVelocity(float maxVelocity) {
			if (_velocity.magnitude > maxVelocity) {
				_velocity.Normalize();
				_velocity *= maxVelocity;
			}

		}
		protected void ClampVelocityHorizontal(float maxVelocity) {
			Vector3 velocityH = GetVelocityHorizontal();
			if (velocityH.magnitude > maxVelocity) {
				velocityH.Normalize();
				velocityH *= maxVelocity;
			}
			velocityH.y = _velocity.y;
			_velocity = velocityH;
		}
		
		protected Vector3 GetVelocityHorizontal() {
			Vector3 diff = _velocity;
			diff.y = 0f;
			return diff;
		}

		protected float GetCurrentMoveSpeed() {
			return GetVelocityHorizontal().magnitude;
		}

		protected bool IsStopped() {
			return GetCurrentMoveSpeed() < 0.01f;		
		}
		
		public static bool TestOverlap(PhysicsObject objA, PhysicsObject objB) {
			Vector3 collisionNormal;
			return TestOverlap(objA, objB, out collisionNormal);
		}

		/// <summary>
		/// Only circle A with box B and box A with box B are tested; any other pair, such as two
		/// circles, returns false with a zero normal. The normal points from B's centre to A's
		/// centre and is zero when the centres coincide.
		/// </summary>
		public static bool TestOverlap(PhysicsObject objA, PhysicsObject objB, out Vector3 collisionNormal) {
			Vector3 pos0 = objA.transform.position;
			Vector3 pos1 = objB.transform.position;
			
			pos0.y = 0f;
			pos1.y = 0f;
			
			if (objA.shape == Shape.Circle && objB.shape == PhysicsObject.Shape.Box) {
				// circle/box
				float r = objA.size.x;
				Vector3 closestPoint = new Vector3( 
				    Mathf.Clamp(pos0.x, pos1.x - (objB.size.x * 0.5f), pos1.x + (objB.size.x * 0.5f)),
				    0f,
				    Mathf.Clamp(pos0.z, pos1.z - (objB.size.z * 0.5f), pos1.z + (objB.size.z * 0.5f))
				);
				if (Vector3.Distance(pos0, closestPoint) < r) {
					collisionNormal = (pos0 - pos1).normalized;
					return true;
				}
			} else if (objA.shape == Shape.Box && objB.shape == PhysicsObject.Shape.Box) {
				// box/box
				float ptxmax = (objA.size.x / 2f);
				float pzmax = (objA.size.z / 2f);
				
				// B's half extents grown by A's; A's centre strictly inside that region overlaps,
				// and touching edges do not count.
				if (pos0.x > pos1.x - (objB.size.x * 0.5f) - ptxmax && pos0.x < pos1.x + (objB.size.x * 0.5f) + ptxmax &&
				    pos0.z > pos1.z - (objB.size.z * 0.5f) - pzmax && pos0.z < pos1.z + (objB.size.z * 0.5f) + pzmax) {
				    // inside

    				collisionNormal = (pos0 - pos1).normalized;
					return true;
						
				}
			}
			collisionNormal = Vector3.zero;
			return false;
		}
		
	}
}
