// Stand-in for the Farseer physics engine's shapes (Unity port): they keep their vertices and density.
using FarseerPhysics.Common;

namespace FarseerPhysics.Collision.Shapes
{
	public abstract class Shape
	{
		public float Density { get; set; }
	}

	public class PolygonShape : Shape
	{
		public PolygonShape(Vertices vertices, float density)
		{
			Vertices = vertices;
			Density = density;
		}

		public Vertices Vertices { get; set; }
	}

	public class ChainShape : Shape
	{
		public ChainShape(Vertices vertices)
		{
			Vertices = vertices;
		}

		public Vertices Vertices { get; set; }
	}
}
