/*
 * Loads the GameFont shipped with the assets and a SpriteFont2 font written into a fresh data
 * folder, then checks each character's metrics, its sprite UVs and the FontManager cache. Fonts
 * are cached by name, so a second LoadFont returns the cached font whatever importer it is given.
 * A font that fails to load returns null and is not cached.
 */
using System.IO;
using GarviRio.Font;
using UnityEngine;
using Xunit;

namespace Game.Tests.Framework
{
	public class FontTests
	{
		[Fact]
		public void ShoeBoxFontGivesCharactersWithMetricsAndSpritesAndIsCachedByName()
		{
			TestHost.Reset();
			var font = FontManager.Instance.LoadFont("GameFont", FontManager.Importer.ShoeBox);
			Assert.Same(font, FontManager.Instance.GetFont("GameFont"));
			Assert.Same(font, FontManager.Instance.LoadFont("GameFont", FontManager.Importer.SpriteFont2));

			// 'A' is glyph 33 of the 21-a-row grid of 24x40 cells on the 512x256 texture
			var a = font.GetCharacter('A');
			// Glyph 33 falls in row 33 / 21 = 1 and column 33 − 21 = 12, which is pixel (288, 40).
			// With its 24×40 size, its UVs run from (288/512, 40/256) to (312/512, 80/256).
			Assert.Equal(new[] { 24, 40, 24, 0, 0 }, new[] { a.width, a.height, a.xAdvance, a.xOffset, a.yOffset });
			TestHost.Near(new Vector2(288 / 512f, 40 / 256f), a.sprite.uvMin);
			TestHost.Near(new Vector2(312 / 512f, 80 / 256f), a.sprite.uvMax);
			Assert.Equal(24, a.sprite.pixelWidth);
			Assert.Same(a.sprite, font.GetCharacterSprite('A'));
			// A character the font lacks returns null.
			Assert.Null(font.GetCharacter('\u00e9'));

			Assert.Null(FontManager.Instance.LoadFont("NoSuchFont", FontManager.Importer.ShoeBox));
			Assert.Null(FontManager.Instance.GetFont("NoSuchFont"));
		}

		[Fact]
		public void SpriteFont2FontTakesElementMetricsAndAdvancesByWidth()
		{
			string dir = TestHost.Reset();
			string fonts = Path.Combine(dir, "Resources", "Fonts");
			Directory.CreateDirectory(fonts);
			// The shipped GameFont texture is reused under the new name, so UVs are still
			// fractions of 512×256.
			File.Copy(Path.Combine(Host.DataPath, "Resources", "Fonts", "GameFont.png"), Path.Combine(fonts, "Narrow2.png"));
			File.WriteAllText(Path.Combine(fonts, "Narrow2.xml"), "<fontMetrics file=\"Narrow2.png\"><fontMetrics>" +
				"<character key=\"49\"><x>10</x><y>20</y><width>12</width><height>30</height></character>" +
				"<character key=\"50\"><x>22</x><y>20</y><width>16</width><height>30</height></character></fontMetrics></fontMetrics>");
			// Pointing the data path at the new folder makes LoadFont read Narrow2 from there.
			Host.DataPath = dir;

			var font = FontManager.Instance.LoadFont("Narrow2", FontManager.Importer.SpriteFont2);
			var one = font.GetCharacter('1');
			// The XML gives no advance, so xAdvance equals the element's width and xOffset is 0.
			Assert.Equal(new[] { 12, 30, 12, 0 }, new[] { one.width, one.height, one.xAdvance, one.xOffset });
			TestHost.Near(new Vector2(10 / 512f, 20 / 256f), one.sprite.uvMin);
			Assert.Equal(16, font.GetCharacter('2').xAdvance);
			// Only the two character elements become characters.
			Assert.Equal(2, font.characters.Count);
		}
	}
}
