/*
 * Checks two camera followers after one 0.02 s frame: a background camera tracking the main camera
 * at a scroll ratio, and a side-scroll camera easing towards a target within limits.
 */
using GarviRio;
using UnityEngine;
using Xunit;

namespace Game.Tests.Core
{
	public class CameraTests
	{
		[Fact]
		public void BackgroundCameraFollowsTheTargetAtItsScrollRatio()
		{
			TestHost.Reset();
			var main = new GameObject("Main", typeof(Camera)).GetComponent<Camera>();
			var bg = new GameObject("Background", typeof(Camera), typeof(BackgroundCamera)).GetComponent<BackgroundCamera>();
			bg.targetCamera = main;
			main.transform.position = new Vector3(100, 20, -10);
			Host.Step(0.02f);
			// A ratio of a tenth applies to every axis, depth included.
			TestHost.Near(new Vector3(10, 2, -1), bg.transform.position);
		}

		[Fact]
		public void SideScrollCameraEasesTowardsItsTargetWithinItsBoundariesAndKeepsItsDepth()
		{
			TestHost.Reset();
			// the class is internal to the game assembly: add it by type, as a scene would
			var type = typeof(InputManager).Assembly.GetType("GarviRio.SideScrollCamera");
			var cam = new GameObject("Camera", typeof(Camera), type);
			var target = new GameObject("Player");
			type.GetField("target").SetValue(cam.GetComponent(type), target.transform);
			cam.transform.position = new Vector3(0, 60, -10);
			target.transform.position = new Vector3(16, 76, 0);
			Host.Step(0.02f);
			// A 16-unit gap in x and y closes by 1 in this frame, while z stays at -10.
			TestHost.Near(new Vector3(1, 61, -10), cam.transform.position);
			target.transform.position = new Vector3(5000, -5000, 0);
			Host.Step(0.02f);
			// A far target pins the camera at x 50 and y 50, the limits it can reach.
			TestHost.Near(new Vector3(50, 50, -10), cam.transform.position);
		}
	}
}
