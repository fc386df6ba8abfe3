/*
 * Drives an EngineSoundTester through on-screen pedals and keyboard keys, and checks the gear,
 * simulated RPM, needle angle and speed it derives. The pedals are UIRepeatButtons under a
 * UIController that is made the UI's base element, so they receive touches. Hold feeds them one
 * frame of stationary fingers. The tester copies its RPM into the attached EngineSoundSystem, and
 * the needle is read after a further step.
 */
using GarviRio.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests.Framework
{
	public class EngineSoundTesterTests
	{
		static UIRepeatButton Pedal(string name, Transform parent, float x)
		{
			var pedal = UITests.Add<UIRepeatButton>(name, parent, x, -3);
			pedal.frameName = "CarOff";
			pedal.frameNamePressed = "CarOn";
			return pedal;
		}

		/// <summary>
		/// Each call is a single frame of stationary fingers, one per pedal, advanced through
		/// UITests.Touch.
		/// </summary>
		static void Hold(params Component[] pedals) { UITests.Touch(TouchPhase.Stationary, 0, pedals); }

		[Fact]
		public void PedalButtonsAndKeysGiveGearRpmAndNeedleAngle()
		{
			UISystem ui = UITests.Build();
			var pedals = UITests.Add<UIController>("Pedals", ui.transform);
			ui.initialBaseElement = pedals;
			var tester = new GameObject("Tester").AddComponent<EngineSoundTester>();
			tester.engineSoundSystem = new GameObject("Engine").AddComponent<EngineSoundSystem>();
			tester.accelButton = Pedal("Accel", pedals.transform, 4);
			tester.brakeButton = Pedal("Brake", pedals.transform, -4);
			tester.clutchButton = Pedal("Clutch", pedals.transform, 0);
			tester.rpmNeedle = new GameObject("Needle");
			Host.Step(0.1f);

			for (int i = 0; i < 10; i++)
				Hold(tester.accelButton);
			// speed 1: gears 1 and 2 would pass 5700 RPM (9300, 6510), gear 3 gives 1 * 2.94 * 0.25 * 6200
			Assert.Equal(3, tester.currentGear);
			Assert.Equal(4557f, tester.fSimulatedRPM, 0);
			Assert.Equal(4557f, tester.engineSoundSystem.fSimulatedRPM, 0);
			Host.Step(0.1f);
			Quaternion needle = tester.rpmNeedle.transform.localRotation;
			// 2·atan2(z, w) recovers the needle's z rotation in degrees from its quaternion, so
			// 4557 RPM should give −0.03 × 4557 = −136.71 degrees.
			Assert.Equal(-0.03f * 4557f, 2 * Mathf.Atan2(needle.z, needle.w) / Mathf.Deg2Rad, 1);
			Assert.Equal(0.98f, tester.m_fSpeed, 3);

			// clutch in with the throttle past 0.8: back to 0.6 in gear 1, blend reset to -1 then raised
			Host.SetKey(KeyCode.Space, true);
			Host.SetKey(KeyCode.UpArrow, true);
			Host.Step(0.1f);
			Assert.True(tester.clutchIn);
			Assert.Equal(1, tester.currentGear);
			// 0.6 × 9300 = 5580 RPM, now in gear 1.
			Assert.Equal(0.6f * 9300f, tester.fSimulatedRPM, 0);
			Assert.Equal(-0.7f, tester.engineSoundSystem.m_fOffOnBlend, 3);
			Host.ClearInput();

			// Two brake frames release the clutch and bring the speed down to 0.24.
			Hold(tester.brakeButton);
			Hold(tester.brakeButton);
			Assert.False(tester.clutchIn);
			Assert.Equal(0.24f, tester.m_fSpeed, 3);
			Hold(tester.clutchButton, tester.accelButton);
			Assert.True(tester.clutchIn);
			Assert.Equal(0.34f * 9300f, tester.fSimulatedRPM, 0);
		}
	}
}
