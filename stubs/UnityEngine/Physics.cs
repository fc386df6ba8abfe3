// Stand-in for Unity's 3D physics queries: Physics.Raycast and OverlapSphere test the world-space bounds (boxes) of
// enabled Colliders on live objects, honouring layer masks. Also Collider, BoxCollider, RaycastHit and LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		/// <summary>
		/// A Collider that is not a BoxCollider has a zero-size box at its object's position here,
		/// whereas Unity's bounds enclose the collider's actual shape.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;

		// World-space box at the object's position (rotation and scale stay plain).
		public override Bounds bounds { get { return new Bounds(transform.position, size); } }
	}

	public struct RaycastHit
	{
		public float distance { get; set; }
		public Vector3 normal { get; set; }
		public Collider collider { get; set; }
	}

	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Background", "Pushable", "Climbable" };

		public int value { get; set; }

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { LayerMask m = new LayerMask(); m.value = value; return m; }

		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool hit = false;
			foreach (Collider c in Colliders(layerMask))
			{
				float enter;
				Vector3 normal;
				if (!Intersect(ray, c.bounds, out enter, out normal) || enter > distance) continue;
				if (hit && enter >= hitInfo.distance) continue;
				hit = true;
				hitInfo.distance = enter;
				hitInfo.normal = normal;
				hitInfo.collider = c;
			}
			return hit;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Colliders(layerMask))
			{
				Bounds b = c.bounds;
				Vector3 lo = b.min, hi = b.max;
				Vector3 nearest = new Vector3(Mathf.Clamp(position.x, lo.x, hi.x), Mathf.Clamp(position.y, lo.y, hi.y), Mathf.Clamp(position.z, lo.z, hi.z));
				if ((nearest - position).sqrMagnitude <= radius * radius) found.Add(c);
			}
			return found.ToArray();
		}

		static IEnumerable<Collider> Colliders(int layerMask)
		{
			foreach (Object o in Host.Active)
			{
				Collider c = o as Collider;
				if (c != null && c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) yield return c;
			}
		}

		// Slab test; a ray starting inside the box does not hit it (as Unity's colliders are hollow to rays from inside).
		static bool Intersect(Ray ray, Bounds b, out float enter, out Vector3 normal)
		{
			enter = 0;
			normal = Vector3.zero;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			Vector3 lo = b.min, hi = b.max;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
			float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] min = { lo.x, lo.y, lo.z };
			float[] max = { hi.x, hi.y, hi.z };
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < min[i] || o[i] > max[i]) return false;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
				if (t1 > tMin) { tMin = t1; axis = i; }
				if (t2 < tMax) tMax = t2;
				if (tMin > tMax) return false;
			}
			if (axis < 0 || tMin < 0) return false;
			enter = tMin;
			float[] n = new float[3];
			n[axis] = d[axis] > 0 ? -1 : 1;
			normal = new Vector3(n[0], n[1], n[2]);
			return true;
		}
	}
}
