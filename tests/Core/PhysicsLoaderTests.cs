/*
 * Checks that definitions from the Global physics sheet become Farseer bodies and shapes:
 * WorldPhysicsObject builds its body in an FSWorldComponent world, and PhysicsShapeLoader fills an
 * FSShapeComponent's outline in Awake.
 */
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using GarviRio.Physics;
using UnityEngine;
using Xunit;

namespace Game.Tests.Core
{
	public class PhysicsLoaderTests
	{
		[Fact]
		public void WorldPhysicsObjectBuildsItsBodyOnceFromTheGlobalSheet()
		{
			TestHost.Reset();
			new GameObject("World", typeof(FSWorldComponent));
			var crate = new GameObject("Crate", typeof(WorldPhysicsObject)).GetComponent<WorldPhysicsObject>();
			crate.shapeName = "Box";
			crate.density = 2f;
			crate.collisionCategories = Category.Cat2;
			Host.Step(2, 0.02f);
			var body = crate.GetComponent<FSBodyComponent>().PhysicsBody;
			// Two frames still give a single fixture, so the body is built once.
			var shape = (PolygonShape)Assert.Single(body.FixtureList).Shape;
			Assert.Equal(2f, shape.Density);
			// the 40x20 outline at scale 0.05, closed on its first point
			Assert.Equal(new[] { 0f, 2f, 2f, 0f, 0f }, shape.Vertices.ConvertAll(v => v.X));
			Assert.Equal(new[] { 0f, 0f, 1f, 1f, 0f }, shape.Vertices.ConvertAll(v => v.Y));
			Assert.Equal(0.75f, body.Friction);
			Assert.Equal(Category.Cat2, body.CollisionCategories);
			Assert.Equal(Category.All, body.CollidesWith);
		}

		[Fact]
		public void PhysicsShapeLoaderSetsTheClosedOutlineOnAwakeAndMissingSheetsFail()
		{
			TestHost.Reset();
			Assert.True(PhysicsLoader.LoadFromResource("Global"));
			Assert.Equal("Box", PhysicsLoader.GetPhysicsBodyDef("Box").name);
			Assert.False(PhysicsLoader.LoadFromResource("NoSuchSheet"));
			Assert.Contains("resource not found", Host.Log);
			// a scene object: its fields are set before Awake, as Instantiate does
			var template = new GameObject("Hull", typeof(FSShapeComponent), typeof(PhysicsShapeLoader));
			// The template's Awake runs before any definition name is set and logs this failure.
			Assert.Contains("PhysicsShapeLoader - Failed ", Host.Log);
			template.GetComponent<PhysicsShapeLoader>().physicsDefName = "Box";
			// Instantiate copies physicsDefName, so the copy's Awake finds Box.
			var copy = (GameObject)Object.Instantiate(template);
			var pts = copy.GetComponent<FSShapeComponent>().PolygonCoordinates;
			Assert.Equal(5, pts.Length);
			// This outline is 0.2 by 0.1, unlike the body's 2 by 1, and its fifth point repeats
			// the first.
			TestHost.Near(new Vector2(0.2f, 0.1f), pts[2]);
			TestHost.Near(pts[0], pts[4]);
		}
	}
}
