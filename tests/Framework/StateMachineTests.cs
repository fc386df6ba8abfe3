/*
 * Checks how Character and Pushable move against BoxColliders made by Box, and how SegmentMeter
 * runs its flash cycle. Setting groundCastLayers to −1 sets every bit of the layer mask, so the
 * ground casts can hit the boxes. With enableStateLogging on, state names are written to Host.Log,
 * which the first test reads as the state sequence.
 */
using System.Linq;
using GarviRio;
using GarviRio.Sprite;
using UnityEngine;
using Xunit;

namespace Game.Tests.Framework
{
	public class StateMachineTests
	{
		static BoxCollider Box(string name, Vector3 centre, Vector3 size)
		{
			var box = new GameObject(name, typeof(BoxCollider)).GetComponent<BoxCollider>();
			box.transform.position = centre;
			box.size = size;
			return box;
		}

		[Fact]
		public void CharacterStandsOnABoxThenWalksOnHorizontalInputThenBeginsAJump()
		{
			TestHost.Reset();
			// The floor's top face lies at y = 0, where the hero stands.
			Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(40, 1, 1));
			// its underside 1.55 above the floor: a jump's head (height 1) meets it at 0.55
			Box("Ceiling", new Vector3(0, 2.05f, 0), new Vector3(40, 1, 1));
			var hero = new GameObject("Hero").AddComponent<Character>();
			hero.groundCastLayers = -1;
			hero.enableStateLogging = true;
			Host.Step(5, 0.02f);
			Assert.Equal(new[] { "Stand" }, Host.Log);

			Host.SetAxis("Horizontal", 1);
			Host.Step(5, 0.02f);
			Assert.Equal(new[] { "Stand", "Walk" }, Host.Log);
			Assert.True(hero.transform.position.x > 0);
			// Walking keeps y exactly on the floor's top.
			Assert.Equal(0f, hero.transform.position.y);

			Host.SetButton("Jump", true);
			Host.Step(0.02f);
			// BeginJump is logged in the same step the button goes down, and height appears one
			// step later.
			Assert.Equal("BeginJump", Host.Log.Last());
			Host.Step(0.02f);
			Assert.True(hero.transform.position.y > 0);
			float top = 0;
			for (int i = 0; i < 10; i++)
			{
				Host.Step(0.02f);
				top = Mathf.Max(top, hero.transform.position.y);
			}
			Assert.Equal("Fall", Host.Log.Last());
			// The ceiling caps the peak between 0.5 and the 0.55 contact height.
			Assert.InRange(top, 0.5f, 0.551f);

			// with no ground under it, a character falls
			hero.enableStateLogging = false;
			var faller = new GameObject("Faller").AddComponent<Character>();
			faller.transform.position = new Vector3(100, 5, 0);
			faller.groundCastLayers = -1;
			faller.enableStateLogging = true;
			Host.Step(3, 0.02f);
			Assert.Equal("Fall", Host.Log.Last());
			Assert.True(faller.transform.position.y < 5);
		}

		[Fact]
		public void PushableMovesToItsTargetThenFallsAndLandsOnTheGroundBelow()
		{
			TestHost.Reset();
			// The ledge spans x −1 to 1 with its top at 0. The pit's top is at −2 and spans x 2 to
			// 4.
			Box("Ledge", new Vector3(0, -0.5f, 0), new Vector3(2, 1, 1));
			Box("Pit", new Vector3(3, -2.5f, 0), new Vector3(2, 1, 1));
			var crate = new GameObject("Crate").AddComponent<Pushable>();
			crate.groundCastLayers = -1;
			Host.Step(0.125f);
			// The push starts on the next step, not at the call.
			crate.BeginPush(Vector3.right, 3, 2);
			Assert.False(crate.IsMoving());
			Host.Step(0.125f);
			Assert.True(crate.IsMoving());
			// A crate that is moving refuses another push.
			Assert.False(crate.CanBePushed(Vector3.right, 1));

			Host.Step(12, 0.125f);
			Assert.False(crate.IsMoving());
			// At x = 3 the crate has passed the ledge's end and has nothing below it.
			TestHost.Near(new Vector3(3, 0, 0), crate.transform.position);
			Host.Step(0.125f);
			// After its first falling step of 0.125 s, the crate is at y = −0.375.
			Assert.Equal(-0.375f, crate.transform.position.y);

			Host.Step(5, 0.125f);
			// The crate settles on the pit's top at y = −2 and can be pushed again.
			TestHost.Near(new Vector3(3, -2, 0), crate.transform.position);
			Assert.True(crate.CanBePushed(Vector3.right, 1));
		}

		[Fact]
		public void SegmentMeterShowsItsValueFlashesAlternatelyThenReturnsToIdle()
		{
			TestHost.Reset();
			Sheets.Load();
			var meter = new GameObject("Meter");
			meter.transform.parent = new GameObject("HUD").transform;
			var segments = meter.AddComponent<SegmentMeter>();
			segments.numSegments = 4;
			segments.spriteNameOn = "Upgrade_onpower";
			segments.spriteNameOff = "Upgrade_off";
			Host.Step(0.1f);
			System.Func<string> lit = () => string.Concat(Enumerable.Range(0, 4).Select(i =>
				meter.transform.FindChild("Segment" + i).GetComponent<WorldSprite>().Sprite.name == "Upgrade_onpower" ? "1" : "0"));

			segments.SetValue(2, 4);
			// Two of the four segments are lit, filled from segment 0.
			Assert.Equal("1100", lit());
			segments.BeginAlternateFlash(4, 1);
			// Alternate flashing lights every other segment at once and swaps them on each 0.3 s
			// step.
			Assert.Equal("1010", lit());
			Host.Step(0.3f);
			Assert.Equal("0101", lit());
			segments.SetValue(4, 4);
			// A value set during the flash does not show until the flash ends.
			Assert.Equal("0101", lit());
			Host.Step(2, 0.3f);
			Assert.Equal("0101", lit());
			Host.Step(0.3f);
			// By the fourth 0.3 s step the flash is over, and the stored value of 4 of 4 shows.
			Assert.Equal("1111", lit());
			segments.SetValue(1, 4);
			// Once the meter is idle, SetValue shows at once.
			Assert.Equal("1000", lit());
		}
	}
}
