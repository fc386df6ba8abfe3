/*
 * Keeps points inside a star-shaped outline around this object on the x-z plane. The outline's
 * radius at each angle is interpolated between evenly spaced segment radii, multiplied by scale.
 * ConstrainPoint stores the angle and the two segment indices it used, and OnDrawGizmos passes
 * these on to highlight those segments.
 */
using UnityEngine;

namespace GarviRio
{
    public class BoundingFreeform : BoundingShape
    {
        public float[] segmentRadii = new float[] {
            1.0f, 1.0f, 1.0f, 1.0f,
            1.0f, 1.0f, 1.0f, 1.0f,
            1.0f, 1.0f, 1.0f, 1.0f,
            1.0f, 1.0f, 1.0f, 1.0f,
            1.0f, 1.0f, 1.0f, 1.0f,
            1.0f, 1.0f, 1.0f, 1.0f,
            1.0f, 1.0f, 1.0f, 1.0f,
            1.0f, 1.0f, 1.0f, 1.0f
        };

        public float testTheta;
        public float scale = 20.0f;
        public int debugID0;
        public int debugID1;

        public override bool ConstrainPoint( ref Vector3 point )
        {
            var p = point;
            var d = transform.position;
            debugID0 = -1;
            debugID1 = -1;

            p.y = 0.0f;
            d.y = 0.0f;

            var pToD = ( p - d );
            var dist = pToD.magnitude;

            pToD.Normalize();

            // Measures the angle clockwise from +z towards +x and wraps it into [0, 2π). Direction
            // +z gives 0, and +x gives π/2.
            testTheta = ( Mathf.PI * 2.5f ) - Mathf.Atan2( pToD.z, pToD.x );
            if( testTheta < 0.0f ) testTheta += Mathf.PI * 2.0f;
            if( testTheta >= Mathf.PI * 2.0f ) testTheta -= Mathf.PI * 2.0f;

            int segmentCount = segmentRadii.Length;
            // With 32 segments each one spans π/16, so θ = π/2 picks segment 8 and its neighbour
            // 9. The last segment pairs with segment 0.
            int interpIndex = Mathf.FloorToInt( testTheta / ( ( 2.0f * Mathf.PI ) / segmentCount ) );
            int interpIndex1 = interpIndex + 1;
            if( interpIndex1 > segmentCount - 1 ) interpIndex1 = 0;

            debugID0 = interpIndex;
            debugID1 = interpIndex1;

            float r0 = segmentRadii[interpIndex] * scale;
            float r1 = segmentRadii[interpIndex1] * scale;

            float angStep = ( ( Mathf.PI * 2.0f ) / segmentCount );
            float ang0 = angStep * interpIndex;
            float ang1 = ang0 + angStep;
            float angDelta = ang1 - ang0;
            // Blends the two radii linearly by how far θ lies into the segment. The default radii
            // of 1 times a scale of 20 give a plain circle of radius 20.
            float interpR = Mathf.Lerp( r0, r1, ( testTheta - ang0 ) / angDelta );

            if( dist > interpR ) {
                if( physicalBarrier ) {
                    var cirP = d + pToD * interpR;

                    point.x = cirP.x;
                    point.z = cirP.z;
                }

                return true;
            } else {

                return false;
            }
        }

        public void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            Utilities.DrawClosedFreeform( transform.position, scale, segmentRadii, debugID0, debugID1 );
        }
    }
}
