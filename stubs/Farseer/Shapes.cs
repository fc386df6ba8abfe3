// Stand-in for the Farseer physics engine's shapes (Unity port): they keep their vertices and density.
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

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

	public class EdgeShape : Shape
	{
		public EdgeShape(FVector2 start, FVector2 end)
		{
			Vertex1 = start;
			Vertex2 = end;
		}

		public FVector2 Vertex1 { get; set; }
		public FVector2 Vertex2 { get; set; }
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
