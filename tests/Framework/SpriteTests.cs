/*
 * Tests WorldSprite quads, SpriteAnimation, PromptManager, ScoreCounter and BackgroundManager
 * against the sheets from Sheets.Load, with time driven by Host.Step. Animation frames are read
 * back through WorldSprite.size.x, which reports the 40, 80 and 120 px blink frames as 1, 2 and 3.
 * Hiding removes rendering components, so the tests check for WorldSprite and MeshRenderer as well
 * as the visible flag.
 */
using System.Collections.Generic;
using System.Linq;
using GarviRio;
using GarviRio.Sprite;
using UnityEngine;
using Xunit;

namespace Game.Tests.Framework
{
	public class SpriteTests
	{
		[Fact]
		public void WorldSpriteBuildsItsQuadFromThePixelsScaleAndAspect()
		{
			TestHost.Reset();
			Sheets.Load();
			var sprite = new GameObject("Icon").AddComponent<WorldSprite>();
			sprite.scale = 1;
			sprite.Create("Forest");
			Mesh mesh = sprite.GetComponent<MeshFilter>().sharedMesh;
			// At scale 1, the 128 px wide Forest frame puts vertex 2 at (1.6, 1.6).
			TestHost.Near(new Vector3(1.6f, 1.6f, 0), mesh.vertices[2]);
			// pixels (0,40)-(128,168) of the 512 sheet, counted from its top
			TestHost.Near(new Vector2(0, 1 - 168 / 512f), mesh.uv[0]);
			// u spans 128/512 = 0.25 of the sheet, and v is flipped, so the top row 40 gives 1 −
			// 40/512.
			TestHost.Near(new Vector2(0.25f, 1 - 40 / 512f), mesh.uv[2]);

			// With a negative scale the quad follows size: x is half of 2, while y comes out as
			// 1.25 rather than half of 7.
			sprite.scale = -1;
			sprite.size = new Vector2(2, 7);
			sprite.Create("red_letter_1");
			// Recreating the sprite reuses the existing mesh instance.
			Assert.Same(mesh, sprite.GetComponent<MeshFilter>().sharedMesh);
			Assert.Equal("red_letter_1", sprite.Sprite.name);
			TestHost.Near(new Vector3(1, 1.25f, 0), mesh.vertices[2]);
			TestHost.Near(new Vector2(32 / 512f, 1 - 40 / 512f), mesh.uv[0]);

			sprite.Create("NoSuchSprite");
			// An unknown name leaves the previous sprite in place and logs the name.
			Assert.Equal("red_letter_1", sprite.Sprite.name);
			Assert.Contains(Host.Log, l => l.Contains("NoSuchSprite"));
		}

		[Fact]
		public void SpriteAnimationPlaysNamedFramesOnceAndStopsOnTheLast()
		{
			TestHost.Reset();
			Sheets.Load();
			var go = new GameObject("Blink", typeof(WorldSprite), typeof(SpriteAnimation));
			go.GetComponent<WorldSprite>().scale = 1;
			var animation = go.GetComponent<SpriteAnimation>();
			animation.animationName = "blink";
			animation.looping = false;
			var widths = new List<float>();
			for (int i = 0; i < 10; i++)
			{
				// Each 0.5 s step is read after its update, so every frame shows for two steps.
				Host.Step(0.5f);
				widths.Add(go.GetComponent<WorldSprite>().size.x);
				if (i == 0) Assert.NotNull(go.GetComponent<MeshFilter>());
			}
			// Without looping, the animation holds the last, 120 px frame.
			Assert.Equal(new float[] { 1, 1, 2, 2, 3, 3, 3, 3, 3, 3 }, widths);
		}

		[Fact]
		public void PromptManagerShowsLoopsAndHidesPromptsByName()
		{
			TestHost.Reset();
			Sheets.Load();
			var root = new GameObject("Prompts");
			foreach (string name in new[] { "Tap", "Jump" })
			{
				var p = new GameObject(name).AddComponent<Prompt>();
				p.animationName = "blink";
				p.animationSpeed = 1;
				p.transform.parent = root.transform;
			}
			var prompts = root.AddComponent<PromptManager>();
			prompts.spriteScale = 1;
			Assert.Same(prompts, PromptManager.Instance);
			var tap = Host.Find<Prompt>("Tap");
			var jump = Host.Find<Prompt>("Jump");

			prompts.ShowPrompt("Tap");
			prompts.ShowPrompt("Jump");
			Assert.True(tap.visible && jump.visible);
			// At animationSpeed 1, 2.5 s reaches the last frame. A further 1.5 s (4 s in all) is
			// back on the first frame, so prompts loop.
			Host.Step(5, 0.5f);
			Assert.Equal(3f, tap.GetComponent<WorldSprite>().size.x);
			Host.Step(3, 0.5f);
			Assert.Equal(1f, tap.GetComponent<WorldSprite>().size.x);

			prompts.HidePrompt("Tap");
			Host.Step(0.5f);
			Assert.False(tap.visible);
			// Hiding removes the WorldSprite and MeshRenderer on the next step, while Jump keeps
			// its own.
			Assert.True(tap.GetComponent<WorldSprite>() == null && tap.GetComponent<MeshRenderer>() == null);
			Assert.True(jump.GetComponent<WorldSprite>() != null);
			prompts.HideAllPrompts();
			Host.Step(0.5f);
			Assert.False(jump.visible);
			Assert.True(jump.GetComponent<WorldSprite>() == null);

			// hidden and shown again within one frame, it still shows
			prompts.ShowPrompt("Jump");
			prompts.HidePrompt("Jump");
			prompts.ShowPrompt("Jump");
			Host.Step(0.5f);
			Assert.True(jump.visible && jump.GetComponent<WorldSprite>() != null && jump.GetComponent<MeshRenderer>() != null);

			prompts.ShowPrompt("Missing");
			// An unknown prompt name only logs a message.
			Assert.Contains("Prompt Missing not found!", Host.Log);
		}

		[Fact]
		public void ScoreCounterShowsDigitsRightToLeftAndClampsToItsWidth()
		{
			TestHost.Reset();
			Sheets.Load();
			var score = new GameObject("Score").AddComponent<ScoreCounter>();
			score.numDigits = 3;
			score.value = 42;
			Host.Step(0.1f);
			System.Func<int, WorldSprite> digit = i => score.transform.FindChild("Digit" + i).GetComponent<WorldSprite>();
			// Digit0 holds the ones digit, so 42 reads 2, then 4, then a zero pad, from right to
			// left.
			Assert.Equal(new[] { "red_letter_2", "red_letter_4", "red_letter_0" }, Enumerable.Range(0, 3).Select(i => digit(i).Sprite.name));
			Assert.Equal(24f, digit(0).size.y, 4);
			Assert.Equal(2 * (-19.2f + 1 / 24f), digit(2).transform.localPosition.x, 3);

			score.SetValue(123456);
			// Values beyond three digits clamp to 999, which is 10³ − 1.
			Assert.Equal(999, score.value);
			Assert.All(Enumerable.Range(0, 3), i => Assert.Equal("red_letter_9", digit(i).Sprite.name));
			score.Hide();
			Host.Step(0.1f);
			// Hiding removes each digit's MeshRenderer after a step.
			Assert.True(digit(0).GetComponent<MeshRenderer>() == null);
		}

		[Fact]
		public void BackgroundLayersAndPropsScrollWithTheCameraAndWrap()
		{
			TestHost.Reset();
			Sheets.Load();
			var game = new GameObject("GameCamera", typeof(Camera));
			var background = new GameObject("Background", typeof(Camera), typeof(BackgroundManager)).GetComponent<BackgroundManager>();
			background.gameCamera = game.GetComponent<Camera>();
			var layer = new BackgroundLayer();
			layer.scrollRatio = new Vector2(1, 0);
			layer.spriteNames.AddRange(new[] { "Forest", "Snow", "Desert", "City", "Forest", "Snow", "Desert", "City" });
			background.AddLayer(layer);
			background.AddProp(new BackgroundItem { spriteName = "City", pos = new Vector3(0, 1, 0), scrollRatio = new Vector2(0.5f, 0.5f), scale = 1 });
			var prop = background.items[0];
			// Hills are taken as the WorldSprites with no ParallaxItem, which leaves the prop out.
			var hills = background.GetComponentsInChildren<WorldSprite>().Where(s => s.GetComponent<ParallaxItem>() == null).ToList();
			Host.Step(0.1f);
			var second = hills.OrderBy(s => s.transform.localPosition.x).ElementAt(1);

			game.transform.position = new Vector3(2, 0.5f, 0);
			Host.Step(0.1f);
			TestHost.Near(new Vector3(2, 0.5f, 0), background.DeltaPos);
			// The prop moves by the camera delta times its 0.5 ratio: x = 0 − 2·0.5 = −1 and y = 1
			// − 0.5·0.5 = 0.75.
			Assert.Equal(-1f, prop.transform.localPosition.x, 4);
			Assert.Equal(0.75f, prop.transform.localPosition.y, 4);
			// The layer's x ratio of 1 shifts each hill by the full −2, and its y ratio of 0
			// ignores the 0.5 rise.
			Assert.Equal(-5.6f - 2, second.transform.localPosition.x, 3);

			for (int i = 2; i <= 11; i++)
			{
				game.transform.position = new Vector3(2 * i, 0.5f, 0);
				Host.Step(0.1f);
			}
			// With the camera at x = 22 the prop would sit at −11, but it has wrapped to 1.6 past
			// the right margin.
			Assert.Equal(background.RightMargin + 1.6f, prop.transform.localPosition.x, 3);
			var xs = hills.Select(s => s.transform.localPosition.x).OrderBy(x => x).ToList();
			// After wrapping, the hills stay 3.2 apart, and the leftmost is within 1.6 of the left
			// margin.
			Assert.InRange(xs[0], background.LeftMargin - 1.6f, background.LeftMargin + 1.6f);
			for (int i = 1; i < xs.Count; i++)
				Assert.Equal(3.2f, xs[i] - xs[i - 1], 3);
		}
	}
}
