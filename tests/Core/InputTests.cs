/*
 * Feeds mouse, wheel and touch input through the host and checks what InputManager reports each
 * frame, in the editor, where the left mouse button acts as one touch, and on a device with set
 * touches.
 */
using GarviRio;
using UnityEngine;
using Xunit;

namespace Game.Tests.Core
{
	public class InputTests
	{
		[Fact]
		public void InEditorTheMouseSimulatesOneTouchAndTheWheelPinches()
		{
			TestHost.Reset();
			Host.IsEditor = true;
			InputManager.Initialise();
			InputManager.Initialise();
			// Initialising twice still leaves one updater object.
			Assert.Single(Object.FindObjectsOfType(typeof(InputManagerUpdater)));
			var rect = new Rect(50, 50, 100, 100);
			Host.SetMousePosition(new Vector3(100, 620, 0));
			Host.SetMouseButton(0, true);
			Host.Step(0.1f);
			Assert.Equal(1, InputManager.touchCount);
			Assert.Equal(TouchPhase.Began, InputManager.GetTouch(0).phase);
			Host.SetMousePosition(new Vector3(110, 620, 0));
			Host.Step(0.1f);
			var t = InputManager.GetTouch(0);
			Assert.Equal(TouchPhase.Moved, t.phase);
			TestHost.Near(new Vector2(10, 0), t.deltaPosition);
			Host.Step(0.1f);
			Assert.Equal(TouchPhase.Stationary, InputManager.GetAllTouches()[0].phase);
			// deltaTime has summed both 0.1 s frames since the press frame.
			Assert.Equal(0.2f, InputManager.GetTouch(0).deltaTime, 4);
			// touch y counts from the bottom, rects from the top: 720-620 = 100
			Assert.True(InputManager.AnyTouchesWithin(rect));
			Assert.False(InputManager.AnyTouchesWithin(rect, 0.1f));
			Assert.True(InputManager.IsHeldWithin(rect));
			// The same x range at y 600 to 700 misses, because the touch sits at flipped y 100.
			Assert.False(InputManager.IsHeldWithin(new Rect(50, 600, 100, 100)));
			Host.SetAxis("Mouse ScrollWheel", 0.5f);
			Host.SetMouseButton(0, false);
			Host.Step(0.1f);
			Assert.Equal(40f, InputManager.GetPinchDelta(), 3);
			Assert.Equal(0, InputManager.touchCount);
			Assert.Empty(InputManager.GetAllTouches());
			Assert.False(InputManager.IsHeldWithin(rect));
		}

		[Fact]
		public void OnDeviceTwoMovingTouchesPinchAndEndedTouchesAreNotHeld()
		{
			TestHost.Reset();
			InputManager.Initialise();
			Host.Step(0.02f);
			Host.SetTouches(TestHost.Touch(0, 100, 100, TouchPhase.Moved), TestHost.Touch(1, 200, 100, TouchPhase.Moved));
			Host.Step(0.02f);
			// The first frame with two touches gives no pinch; once their spacing grows from 100
			// to 130, the delta is 30.
			Assert.Equal(0f, InputManager.GetPinchDelta());
			Host.SetTouches(TestHost.Touch(0, 100, 100, TouchPhase.Stationary), TestHost.Touch(1, 230, 100, TouchPhase.Moved));
			Host.Step(0.02f);
			Assert.Equal(30f, InputManager.GetPinchDelta(), 3);
			Assert.Equal(2, InputManager.GetAllTouches().Length);
			var rect = new Rect(180, 600, 100, 40);
			// Touch 1 at y 100 flips to 620, inside the rect's 600 to 640 band, and x 230 lies
			// inside 180 to 280.
			Assert.True(InputManager.IsHeldWithin(rect));
			Assert.True(InputManager.AnyTouchesWithin(rect));
			Host.Step(0.02f);
			// Touches set with SetTouches last for one frame: the next step reports none and no
			// pinch.
			Assert.Equal(0f, InputManager.GetPinchDelta());
			Assert.Equal(0, InputManager.touchCount);
			Host.SetTouches(TestHost.Touch(0, 230, 100, TouchPhase.Ended));
			Host.Step(0.02f);
			// An Ended touch is still returned by GetTouch but is no longer held.
			Assert.False(InputManager.IsHeldWithin(rect));
			Assert.Equal(TouchPhase.Ended, InputManager.GetTouch(0).phase);
		}
	}
}
