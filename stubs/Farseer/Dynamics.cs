// Stand-in for the Farseer physics engine's dynamics (Unity port): World, FSBody, Fixture, BodyType and Category.
// Bodies, fixtures and their settings are kept; nothing is simulated.
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
	public enum BodyType
	{
		Static,
		Kinematic,
		Dynamic
	}

	[Flags]
	public enum Category
	{
		None = 0,
		Cat1 = 1,
		Cat2 = 2,
		Cat3 = 4,
		Cat4 = 8,
		All = int.MaxValue
	}

	public class World
	{
		public World(FVector2 gravity)
		{
			Gravity = gravity;
			Enabled = true;
		}

		public FVector2 Gravity { get; set; }
		public bool Enabled { get; set; }
		public List<FSBody> BodyList { get; } = new List<FSBody>();

		public void RemoveBody(FSBody body)
		{
			BodyList.Remove(body);
		}
	}

	public class FSBody
	{
		public FSBody(World world, object userData = null)
		{
			World = world;
			UserData = userData;
			Enabled = true;
			CollisionCategories = Category.Cat1;
			CollidesWith = Category.All;
			if (world != null) world.BodyList.Add(this);
		}

		public World World { get; private set; }
		public object UserData { get; set; }
		public BodyType BodyType { get; set; }
		public List<Fixture> FixtureList { get; } = new List<Fixture>();
		public FVector2 Position { get; set; }
		public bool Enabled { get; set; }
		public bool FixedRotation { get; set; }
		public float Friction { get; set; }
		public float Restitution { get; set; }
		public Category CollisionCategories { get; set; }
		public Category CollidesWith { get; set; }

		public Fixture CreateFixture(Shape shape, object userData = null)
		{
			Fixture fixture = new Fixture(this, shape, userData);
			FixtureList.Add(fixture);
			return fixture;
		}

		public void ResetMassData() { }
		public void ResetDynamics() { }
	}

	public class Fixture
	{
		public Fixture(FSBody body, Shape shape, object userData)
		{
			Body = body;
			Shape = shape;
			UserData = userData;
		}

		public FSBody Body { get; private set; }
		public Shape Shape { get; private set; }
		public object UserData { get; set; }
		public float Friction { get; set; }
		public float Restitution { get; set; }
	}
}
