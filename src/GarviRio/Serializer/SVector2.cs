/*
 * Copies a Vector2's two components into plain public fields and converts them back to Vector2.
 */
using UnityEngine;

namespace GarviRio
{
  public class SVector2
  {
    public float x;
    public float y;

    public SVector2()
    {
    }

    public SVector2(Vector2 source)
    {
      this.x = source.x;
      this.y = source.y;
    }

    public Vector2 ToVector2()
    {
      return new Vector2(this.x, this.y);
    }
  }
}
