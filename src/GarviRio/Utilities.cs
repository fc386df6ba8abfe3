/*
 * Editor gizmo helpers that draw outlines in the XZ plane around a position. Angle 0 points along
 * +Z and increases toward +X.
 */
using UnityEngine;

namespace GarviRio
{
public class Utilities
{
    public static void DrawCircleGizmo(Vector3 position, float radius)
    {
        // 32 chords approximate the circle, and the last one ends at angle 2π, which closes it.
        int segments = 32;
        float angle = 0.0f;

        for (int n = 0; n < segments; n++)
        {
            Vector3 current = new Vector3(radius * Mathf.Sin(angle), 0.0f, radius * Mathf.Cos(angle));
            angle += (2*Mathf.PI) / segments;
            Vector3 next = new Vector3(radius * Mathf.Sin(angle), 0.0f, radius * Mathf.Cos(angle));
            Gizmos.DrawLine(position + current, position + next);
        }
    }

    public static void DrawClosedFreeform(Vector3 position,
                                          float scale,
                                          float[] segmentRadii,
                                          int debugID0,
                                          int debugID1)
    {
        // Each radius gives one vertex, at evenly spaced angles; an empty array draws nothing.
        int segments = segmentRadii.Length;
        float angle = 0.0f;

        for (int n = 0; n < segments; n++) {

            float radius = segmentRadii[n] * scale;

            Vector3 current = new Vector3(radius * Mathf.Sin(angle), 0.0f, radius * Mathf.Cos(angle));
            angle += (2*Mathf.PI) / segments;

            int n1 = n+1;
            // Wrapping to vertex 0 draws the closing edge from the last vertex back to the first.
            if (n1 >= segments)
                n1 = 0;

            radius = segmentRadii[n1] * scale;

            Vector3 next = new Vector3(radius * Mathf.Sin(angle), 0.0f, radius * Mathf.Cos(angle));
            Gizmos.DrawLine(position + current, position + next);

            // A vertex whose index equals either debug ID is marked with a wire sphere of radius
            // 0.5.
            if (n == debugID0)
                Gizmos.DrawWireSphere(position + current, 0.5f);
            if (n == debugID1)
                Gizmos.DrawWireSphere(position + current, 0.5f);
        }
    }
};
};
