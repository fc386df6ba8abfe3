/*
 * Steps the host through short frames to check timed destruction, advancing scenes in build order
 * and the events FadeToBlack raises.
 */
using GarviRio;
using UnityEngine;
using Xunit;

namespace Game.Tests.Core
{
	public class SceneTests
	{
		[Fact]
		public void DestroyOnTimerDestroysItsObjectWhenTheTimerRunsOut()
		{
			TestHost.Reset();
			var go = new GameObject("Spark", typeof(DestroyOnTimer));
			go.GetComponent<DestroyOnTimer>().timer = 0.1f;
			Host.Step(0.05f);
			Assert.True(go != null);
			Host.Step(0.06f);
			// The 0.11 s total has passed the 0.1 s timer, and == null is true for a destroyed
			// object.
			Assert.True(go == null);
		}

		[Fact]
		public void SceneLoaderLoadsTheNextSceneInBuildOrderAfterItsDisplayTime()
		{
			TestHost.Reset();
			Host.RegisterScene("Splash", () => new GameObject("Loader", typeof(SceneLoader)));
			Host.RegisterScene("Menu", () => new GameObject("MenuRoot"));
			// Registration order is build order, so Splash is index 0 and Menu is index 1.
			Host.LoadScene(0);
			Host.Step(0.05f);
			Assert.Equal(0, Application.loadedLevel);
			Host.Step(0.06f);
			Assert.Equal(1, Application.loadedLevel);
			Assert.Equal("Menu", Application.loadedLevelName);
			// Loading Menu removed the Splash scene's objects.
			Assert.Null(Host.FindGameObject("Loader"));
			Assert.NotNull(Host.FindGameObject("MenuRoot"));
		}

		[Fact]
		public void FadeToBlackRaisesOnOutWhenOpaqueAndOnInWhenClearOnceEach()
		{
			TestHost.Reset();
			var fade = new GameObject("Fade", typeof(FadeToBlack)).GetComponent<FadeToBlack>();
			Assert.Same(fade, FadeToBlack.Instance);
			int fadingOut = 0, outs = 0, ins = 0;
			fade.OnFadingOut += (s, e) => fadingOut++;
			fade.OnOut += (s, e) => outs++;
			fade.OnIn += (s, e) => ins++;
			fade.FadeIn();
			Host.Step(0.1f);
			Assert.Equal(0, ins);
			fade.FadeOut();
			fade.FadeOut();
			// A second FadeOut while one is under way does not raise OnFadingOut again, and the
			// earlier FadeIn on a new fade raised no OnIn.
			Assert.Equal(1, fadingOut);
			// a long frame moves the fade by at most 1/15 s
			Host.Step(1f);
			// The fade moves 2 per second: 1/15 s × 2 = 2/15.
			Assert.Equal(2f / 15f, fade.testColor.a, 3);
			Host.Step(6, 1f / 15f);
			Assert.Equal(0, outs);
			Host.Step(2, 1f / 15f);
			// Six more frames reach 14/15; the next two pass 1, so alpha is clamped to 1 and OnOut
			// fires once.
			Assert.Equal(1, outs);
			Assert.Equal(1f, fade.testColor.a);
			fade.FadeIn();
			// a very short frame still moves it by 1/60 s
			Host.Step(0.001f);
			Assert.Equal(1f - 2f / 60f, fade.testColor.a, 3);
			Host.Step(30, 1f / 60f);
			Assert.Equal(1, ins);
			// Thirty 1/60 s frames take 60/60 off 58/60, which is clamped to 0 and raises OnIn
			// once.
			Assert.Equal(0f, fade.testColor.a);
			Assert.Equal(1, outs);
		}
	}
}
