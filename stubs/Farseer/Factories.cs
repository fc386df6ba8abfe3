// Stand-in for the Farseer physics engine's body and fixture factories (Unity port).
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;

namespace FarseerPhysics.Factories
{
	public static class BodyFactory
	{
		public static FSBody CreateBody(World world)
		{
			return new FSBody(world);
		}
	}

	public static class FixtureFactory
	{
		public static Fixture AttachChainShape(Vertices vertices, FSBody body)
		{
			return body.CreateFixture(new ChainShape(vertices));
		}
	}
}
