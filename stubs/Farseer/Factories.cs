// Stand-in for the Farseer physics engine's body and fixture factories (Unity port).
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Factories
{
	public static class BodyFactory
	{
		public static FSBody CreateBody(World world, object userData = null)
		{
			return new FSBody(world, userData);
		}
	}

	public static class FixtureFactory
	{
		public static Fixture AttachEdge(FVector2 start, FVector2 end, FSBody body, object userData = null)
		{
			return body.CreateFixture(new EdgeShape(start, end), userData);
		}

		public static Fixture AttachChainShape(Vertices vertices, FSBody body, object userData = null)
		{
			return body.CreateFixture(new ChainShape(vertices), userData);
		}

		public static Fixture AttachPolygon(Vertices vertices, float density, FSBody body, object userData = null)
		{
			return body.CreateFixture(new PolygonShape(vertices, density), userData);
		}
	}
}
