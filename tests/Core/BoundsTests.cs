using GarviRio;
using GarviRio.SimplePhysics;
using UnityEngine;
using Xunit;

namespace Game.Tests.Core
{
	public class BoundsTests
	{
		static OutOfBounds Player(BoundingShape shape)
		{
			var p = new GameObject("Player", typeof(OutOfBounds)).GetComponent<OutOfBounds>();
			p.boundingShapes.Add(shape);
			return p;
		}

		static Vector3 StepAt(OutOfBounds p, Vector3 pos)
		{
			p.transform.position = pos;
			Host.Step(0.02f);
			return p.transform.position;
		}

		[Fact]
		public void OutOfBoundsPushesThePlayerBackOntoTheCylinderKeepingHeight()
		{
			TestHost.Reset();
			var arena = new GameObject("Arena", typeof(BoundingCylinder)).GetComponent<BoundingCylinder>();
			arena.transform.position = new Vector3(10, 50, 0);
			var p = Player(arena);
			// The arena's axis is at x 10, so a player 30 out is put back 20 out, at x 30, keeping
			// y 5 rather than the arena's 50; (13,7,4) is 5 from the axis and stays put.
			TestHost.Near(new Vector3(30, 5, 0), StepAt(p, new Vector3(40, 5, 0)));
			TestHost.Near(new Vector3(13, 7, 4), StepAt(p, new Vector3(13, 7, 4)));
			arena.physicalBarrier = false;
			TestHost.Near(new Vector3(10, 0, -50), StepAt(p, new Vector3(10, 0, -50)));
		}

		[Fact]
		public void FreeformRadiusFollowsItsSegmentsAndBlendsAcrossTheLastOne()
		{
			TestHost.Reset();
			var island = new GameObject("Island", typeof(BoundingFreeform)).GetComponent<BoundingFreeform>();
			island.transform.position = new Vector3(100, 0, 100);
			// segment 0 faces +z, segment 8 faces +x; scale 20
			island.segmentRadii[0] = 2f;
			island.segmentRadii[8] = 2f;
			var p = Player(island);
			// A radius of 2 becomes 40 after the scale of 20, towards +x and +z, while untouched
			// segments give 20, as the -z case shows (z 60 goes back to 80).
			TestHost.Near(new Vector3(140, 3, 100), StepAt(p, new Vector3(150, 3, 100)));
			TestHost.Near(new Vector3(130, 3, 100), StepAt(p, new Vector3(130, 3, 100)));
			TestHost.Near(new Vector3(100, 3, 140), StepAt(p, new Vector3(100, 3, 170)));
			TestHost.Near(new Vector3(100, 3, 80), StepAt(p, new Vector3(100, 3, 60)));
			// halfway through the last segment (radius 20) towards segment 0 (radius 40)
			float a = Mathf.PI / 2 + Mathf.PI / 32;
			var dir = new Vector3(Mathf.Cos(a), 0, Mathf.Sin(a));
			TestHost.Near(new Vector3(100, 0, 100) + dir * 30, StepAt(p, new Vector3(100, 0, 100) + dir * 35));
		}

		[Fact]
		public void PhysicsObjectClampsAndDampsVelocityUnlessStaticOrPaused()
		{
			TestHost.Reset();
			var ball = new GameObject("Ball", typeof(PhysicsObject)).GetComponent<PhysicsObject>();
			ball.SetVelocity(new Vector3(30, 0, 40));
			TestHost.Near(new Vector3(6, 0, 8), ball.Velocity);
			Host.Step(0.02f);
			// One step scales velocity by 0.95 and then moves by it: 5.7 × 0.02 = 0.114.
			TestHost.Near(new Vector3(5.7f, 0, 7.6f), ball.Velocity);
			TestHost.Near(new Vector3(0.114f, 0, 0.152f), ball.transform.position);
			ball.isStatic = true;
			Host.Step(0.02f);
			ball.isStatic = false;
			PhysicsObject.PhysicsTimeScale = 0f;
			// PhysicsTimeScale is static, so finally restores it for later tests; neither the
			// static step nor the paused step changes velocity.
			try { Host.Step(0.02f); }
			finally { PhysicsObject.PhysicsTimeScale = 1f; }
			TestHost.Near(new Vector3(5.7f, 0, 7.6f), ball.Velocity);
		}

		[Fact]
		public void OverlapTestsCircleAgainstBoxAndBoxAgainstBoxOnTheGround()
		{
			TestHost.Reset();
			var ball = new GameObject("Ball", typeof(PhysicsObject)).GetComponent<PhysicsObject>();
			var box = new GameObject("Box", typeof(PhysicsObject)).GetComponent<PhysicsObject>();
			box.shape = PhysicsObject.Shape.Box;
			ball.transform.position = new Vector3(0, 5, 0);
			box.transform.position = new Vector3(1.2f, 0, 0);
			Vector3 normal;
			Assert.True(PhysicsObject.TestOverlap(ball, box, out normal));
			// The ball sits 5 above the box and still overlaps it, so height is ignored.
			TestHost.Near(new Vector3(-1, 0, 0), normal);
			box.transform.position = new Vector3(1.6f, 0, 0);
			Assert.False(PhysicsObject.TestOverlap(ball, box));
			ball.shape = PhysicsObject.Shape.Box;
			box.transform.position = new Vector3(0.9f, 0, 0.9f);
			Assert.True(PhysicsObject.TestOverlap(ball, box, out normal));
			// like circle against box, the normal points from B towards A
			TestHost.Near(new Vector3(-0.7071f, 0, -0.7071f), normal);
			// Boxes overlap at 0.9 apart on both axes but not at 1.1 on one.
			box.transform.position = new Vector3(1.1f, 0, 0);
			Assert.False(PhysicsObject.TestOverlap(ball, box));
		}
	}
}
