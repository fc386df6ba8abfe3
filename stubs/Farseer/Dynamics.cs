// Stand-in for the Farseer physics engine's dynamics (Unity port): World, FSBody, Fixture, BodyType and Category.
// Bodies, fixtures and their settings are kept; nothing is simulated.
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;

namespace FarseerPhysics.Dynamics
{
	public enum BodyType
	{
		Static
	}

	[Flags]
	public enum Category
	{
		Cat1 = 1,
		Cat2 = 2,
		All = int.MaxValue
	}

	public class World
	{
		public bool Enabled { get; set; } = true;
		public List<FSBody> BodyList { get; } = new List<FSBody>();

		public void RemoveBody(FSBody body)
		{
			BodyList.Remove(body);
		}
	}

	public class FSBody
	{
		public FSBody(World world)
		{
			if (world != null) world.BodyList.Add(this);
		}

		public BodyType BodyType { get; set; }
		public List<Fixture> FixtureList { get; } = new List<Fixture>();
		public bool FixedRotation { get; set; }
		public float Friction { get; set; }
		public Category CollisionCategories { get; set; }
		public Category CollidesWith { get; set; }

		public Fixture CreateFixture(Shape shape)
		{
			Fixture fixture = new Fixture(shape);
			FixtureList.Add(fixture);
			return fixture;
		}

		public void ResetMassData() { }
		public void ResetDynamics() { }
	}

	public class Fixture
	{
		public Fixture(Shape shape)
		{
			Shape = shape;
		}

		public Shape Shape { get; private set; }
	}
}
