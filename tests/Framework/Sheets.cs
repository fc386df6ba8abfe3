/*
 * Registers the sprite sheets that the tests draw from. It writes a small JSON atlas beside a copy
 * of the GameSprites texture under the persistent data path, and points the data path there while
 * the sheet loads.
 */
using System.IO;
using GarviRio.Sprite;
using UnityEngine;

namespace Game.Tests.Framework
{
	// Loads the shipped sheet "GameSprites" and a test sheet whose frames blink00..02 are 40, 80 and 120 px wide.
	static class Sheets
	{
		public static void Load()
		{
			SpriteSheet.FindSheet("GameSprites");
			// Returns early when blink00 can already be found, so the files are written only when
			// the test frames are not yet registered.
			if (SpriteSheet.FindSprite("blink00") != null) return;
			string assets = Host.DataPath, dir = Path.Combine(Host.PersistentDataPath, "Data", "Resources", "SpriteSheets");
			Directory.CreateDirectory(dir);
			File.Copy(Path.Combine(assets, "Resources", "SpriteSheets", "GameSprites.png"), Path.Combine(dir, "TestFrames.png"));
			string frames = "";
			for (int i = 0; i < 3; i++)
				frames += (i > 0 ? "," : "") + "{\"name\":\"blink0" + i + "\",\"x\":0,\"y\":" + (40 * i) + ",\"width\":" + (40 * (i + 1)) + ",\"height\":40}";
			File.WriteAllText(Path.Combine(dir, "TestFrames.txt"), "{\"width\":512,\"height\":512,\"textureAtlas\":[" + frames + "]}");
			// The data path is swapped only while FindSheet reads TestFrames, and is restored
			// afterwards for later loads.
			Host.DataPath = Path.Combine(Host.PersistentDataPath, "Data");
			SpriteSheet.FindSheet("TestFrames");
			Host.DataPath = assets;
		}
	}
}
