/*
 * Keeps points inside a vertical circle of the given radius around this object, measured on the
 * x-z plane only.
 */
using UnityEngine;

namespace GarviRio
{
    public class BoundingCylinder : BoundingShape
    {
        public float radius = 20.0f;

        /// <summary>
        /// Returns true when the point lies outside the circle. Only when physicalBarrier is set is
        /// the point pulled onto the circle's edge, and its y is kept.
        /// </summary>
        public override bool ConstrainPoint( ref Vector3 point )
        {
            var p = point;
            var d = transform.position;
            p.y = 0.0f;
            d.y = 0.0f;

            if( Vector3.Distance( p, d ) > radius ) {
                if( physicalBarrier ) {
                    var pToD = ( p - d ).normalized;
                    var cirP = d + pToD * radius;

                    point.x = cirP.x;
                    point.z = cirP.z;
                }

                return true;
            }

            return false;
        }

        public void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            Utilities.DrawCircleGizmo( transform.position, radius );
        }
    }
}
