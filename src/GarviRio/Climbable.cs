using UnityEngine;

namespace GarviRio
{
	public class Climbable : MonoBehaviour {
		//The direction along the forward axis of the object that the player should face when climbing the object
        public Transform climbingOrientation;
        public Bounds bounds;
        
        protected void Awake()
        {
            // Without an orientation set, the object's own forward axis is used.
            if(climbingOrientation == null)
                climbingOrientation = transform;
            
            // Collider bounds are in world space and copied once here, so they do not follow later
            // movement.
            Collider coll = GetComponent<Collider>();

            if(coll != null)
            bounds = coll.bounds;
        }
	}
}
