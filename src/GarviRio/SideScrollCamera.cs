using UnityEngine;

namespace GarviRio
{
	class SideScrollCamera : MonoBehaviour 
	{		
		public Transform target = null;
		public Rect boundaries = new Rect(-50, 50, 100, 100);

		protected void LateUpdate()
		{
			Vector3 cameraPos = transform.position;
			float currentZ = cameraPos.z;

			// Update position using spring system
			cameraPos = (target.position + cameraPos * 15) / 16;
			
			// Rect here starts at y = 50 with height 100, so yMin 50 and yMax 150.
			cameraPos.x = Mathf.Clamp(cameraPos.x, boundaries.xMin, boundaries.xMax);
			cameraPos.y = Mathf.Clamp(cameraPos.y, boundaries.yMin, boundaries.yMax);

			// Fix Z position to be original value
			cameraPos.z = currentZ;

			transform.position = cameraPos;
		}
	}
}
