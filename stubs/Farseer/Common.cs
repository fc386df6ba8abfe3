// Stand-in for the Farseer physics engine's common types (Unity port): FVector2, Vertices and the ear-clip decomposer.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
	public struct FVector2
	{
		public float X, Y;

		public FVector2(float x, float y)
		{
			X = x;
			Y = y;
		}
	}
}

namespace FarseerPhysics.Common
{
	public class Vertices : List<Microsoft.Xna.Framework.FVector2>
	{
		public Vertices() { }
		public Vertices(IEnumerable<Microsoft.Xna.Framework.FVector2> vertices) : base(vertices) { }
	}
}

namespace FarseerPhysics.Common.Decomposition
{
	public static class EarclipDecomposer
	{
		// Nothing is simulated, so the polygon is kept whole as one piece.
		public static List<Vertices> ConvexPartition(Vertices vertices)
		{
			return new List<Vertices> { new Vertices(vertices) };
		}
	}
}
