/*
 * Draws pixels, lines, squares, circles and anti-aliased lines in red onto blank 16×16 textures
 * with TextureEditor, then reads back the red channel, which starts at 0 and so measures coverage.
 */
using GarviRio;
using UnityEngine;
using Xunit;

namespace Game.Tests.Core
{
	public class TextureTests
	{
		static Texture2D Tex() { return new Texture2D(16, 16, TextureFormat.RGBA32, false); }
		static float R(Texture2D t, int x, int y) { return t.GetPixel(x, y).r; }

		[Fact]
		public void DrawsPixelsLinesSquaresAndCircles()
		{
			var t = Tex();
			TextureEditor.DrawPixelToTexture(1, 1, 0.5f, Color.red, t);
			// A weight of 0.5 on a blank pixel leaves red at 0.5.
			Assert.Equal(0.5f, R(t, 1, 1), 3);
			TextureEditor.DrawLineToTexture(new Vector2(0, 4), new Vector2(6, 4), Color.red, t);
			TextureEditor.DrawLineToTexture(new Vector2(14, 0), new Vector2(14, 6), Color.red, t);
			for (int i = 0; i < 6; i++) { Assert.Equal(1f, R(t, i, 4)); Assert.Equal(1f, R(t, 14, i)); }
			Assert.Equal(0f, R(t, 3, 5));

			t = Tex();
			TextureEditor.DrawSquareToTexture(new Vector2(2, 8), new Vector2(7, 12), Color.red, t);
			foreach (var p in new[] { new Vector2(2, 8), new Vector2(4, 8), new Vector2(7, 10), new Vector2(2, 10), new Vector2(4, 12) })
				Assert.Equal(1f, R(t, (int)p.x, (int)p.y));
			// The square is drawn as an outline from (2,8) to (7,12), so its inside at (4,10)
			// stays blank.
			Assert.Equal(0f, R(t, 4, 10));

			t = Tex();
			TextureEditor.DrawCircleToTexture(new Vector2(8, 8), 3, Color.red, t);
			foreach (var p in new[] { new Vector2(8, 11), new Vector2(8, 5), new Vector2(11, 8), new Vector2(5, 8), new Vector2(10, 10), new Vector2(9, 5) })
				Assert.Equal(1f, R(t, (int)p.x, (int)p.y));
			// The radius 3 circle is a ring: points 3 out, along with (10,10) and (9,5), are set,
			// while the centre and (9,9) stay blank.
			Assert.Equal(0f, R(t, 8, 8));
			Assert.Equal(0f, R(t, 9, 9));
		}

		[Fact]
		public void AntiAliasedLinesCoverTheirWholeLengthWithHalfWeightEnds()
		{
			var t = Tex();
			TextureEditor.DrawAALineToTexture(new Vector2(0, 2), new Vector2(10, 2), Color.red, t);
			TextureEditor.DrawAALineToTexture(new Vector2(13, 0), new Vector2(13, 10), Color.red, t);
			// Each end pixel gets half weight, and the pixels between get full weight.
			Assert.Equal(0.5f, R(t, 0, 2), 3);
			Assert.Equal(0.5f, R(t, 10, 2), 3);
			Assert.Equal(0.5f, R(t, 13, 10), 3);
			for (int i = 1; i < 10; i++) { Assert.Equal(1f, R(t, i, 2), 3); Assert.Equal(1f, R(t, 13, i), 3); }
			Assert.Equal(0f, R(t, 5, 3));
		}

		[Fact]
		public void ThickLinesHaveRoundCapsAndOnlyTheAntiAliasedOneFadesItsRim()
		{
			var aa = Tex();
			var hard = Tex();
			TextureEditor.DrawAALineToTexture(new Vector2(2, 5), new Vector2(12, 5), Color.red, 4f, aa);
			TextureEditor.DrawLineToTexture(new Vector2(2, 5), new Vector2(12, 5), Color.red, 4f, hard);
			foreach (var t in new[] { aa, hard })
			{
				Assert.Equal(1f, R(t, 7, 5));
				// A 4-pixel width covers 1 from the centre line but not 2, and the round cap
				// reaches 1 pixel before the start but not 2.
				Assert.Equal(1f, R(t, 7, 6));
				Assert.Equal(1f, R(t, 1, 5));
				Assert.Equal(0f, R(t, 7, 7));
				Assert.Equal(0f, R(t, 0, 5));
			}
			// (1,6) lies 1.41 from the start point: inside the 0.8 wide fade band of a 4 pixel line
			Assert.Equal(0.928f, R(aa, 1, 6), 2);
			Assert.Equal(1f, R(hard, 1, 6));
		}

		[Fact]
		public void ShapesPastTheEdgesAreClipped()
		{
			var t = Tex();
			TextureEditor.DrawPixelToTexture(-1, 20, 1f, Color.red, t);
			TextureEditor.DrawLineToTexture(new Vector2(-5, -5), new Vector2(30, 30), Color.red, t);
			TextureEditor.DrawCircleToTexture(new Vector2(0, 0), 6, Color.red, t);
			TextureEditor.DrawAALineToTexture(new Vector2(-4, 3), new Vector2(40, 3), Color.red, 3f, t);
			// The in-range parts are still drawn: (3,3) lies on the diagonal and (0,6) lies on the
			// radius 6 circle.
			Assert.Equal(1f, R(t, 3, 3));
			Assert.Equal(1f, R(t, 0, 6));
		}
	}
}
