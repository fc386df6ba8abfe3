/*
 * Checks that level-editor settings and whole level definitions survive being written to text
 * files and read back. Each test first calls OwnDataPath, which moves Host.DataPath to a fresh
 * folder and reloads the settings singleton, so nothing touches the repository's Assets. Settings
 * travel through the static LevelEditorSettings.Instance, LoadData and OnChanged. Levels travel
 * through LevelDefinition's SaveToFile and its three loaders: a data file, a device file and a
 * resource. The broken and missing cases expect null or false rather than an exception.
 */
using System.IO;
using System.Linq;
using GarviRio;
using UnityEngine;
using Xunit;
using Type = LevelModifier.ModifierType;

namespace Game.Tests.Track
{
	public class LevelFileTests
	{
		// A data folder of its own (with ProjectSettings beside it) in place of the repo's Assets.
		static string OwnDataPath()
		{
			// DataPath must be changed before any folder is created, so that every later read and
			// write lands under this fresh root.
			string root = TestHost.Reset();
			Host.DataPath = Path.Combine(root, "Assets");
			// The settings file is read from ProjectSettings beside Assets, as the first test
			// shows.
			Directory.CreateDirectory(Path.Combine(root, "ProjectSettings"));
			Directory.CreateDirectory(Path.Combine(root, "Assets", "Resources", "Levels"));
			Directory.CreateDirectory(Path.Combine(root, "Assets", "Resources", "Environments"));
			// LoadEnvironment("Mountains") needs this file under the new data path, so it is
			// copied from the real tree at TestHost.Root.
			File.Copy(Path.Combine(TestHost.Root, "Assets", "Resources", "Environments", "Mountains.txt"), Path.Combine(root, "Assets", "Resources", "Environments", "Mountains.txt"));
			// LoadFromDeviceFile reads from Levels under the persistent data path, so the folder
			// must exist before the file is copied there.
			Directory.CreateDirectory(Path.Combine(Host.PersistentDataPath, "Levels"));
			// With no settings file in the new folder yet, this reload leaves the defaults in
			// place, and the first test expects them written to disk.
			LevelEditorSettings.LoadData(null);
			return root;
		}

		[Fact]
		public void EditorSettingsAreWrittenWhenMissingSavedOnChangeAndLoadedBack()
		{
			string file = Path.Combine(OwnDataPath(), "ProjectSettings", "LevelEditorSettings.json");
			LevelEditorSettings settings = LevelEditorSettings.Instance;
			Assert.Equal("Mountains", settings.environmentName);
			// The file already holds the default 3000 before anything is saved, which shows that a
			// missing file is written out.
			Assert.Contains("\"trackLengthInMetres\": 3000", File.ReadAllText(file));

			settings.trackLengthInMetres = 500;
			settings.modifiers.Add(LevelModifier.FactoryCreate(Type.RaceLogic, 0, 10));
			// Only OnChanged saves. LoadData(null) then rereads the file, and NotSame proves the
			// values come from disk, not from the old instance.
			settings.OnChanged();
			LevelEditorSettings.LoadData(null);
			LevelEditorSettings loaded = LevelEditorSettings.Instance;
			Assert.NotSame(settings, loaded);
			Assert.Equal(500, loaded.trackLengthInMetres);
			// The modifier comes back as its concrete subclass, so its type survives
			// serialization.
			Assert.IsType<RaceLogicModifier>(Assert.Single(loaded.modifiers));
			Assert.Equal(Type.RaceLogic, loaded.modifiers[0].ModType);

			// a broken file gives the defaults, written over it
			File.WriteAllText(file, "{ broken");
			// Unparseable text gives the defaults, and the file is overwritten with them, which is
			// why nodeSpacing 15 then appears in it.
			LevelEditorSettings.LoadData(null);
			Assert.Equal(3000, LevelEditorSettings.Instance.trackLengthInMetres);
			Assert.Contains("\"nodeSpacing\": 15", File.ReadAllText(file));
		}

		[Fact]
		public void LevelsRoundTripThroughFilesDeviceFilesAndResources()
		{
			OwnDataPath();
			// LoadData(settings) installs this instance, and CreateLevel then reads the tier,
			// cost, length and modifiers from it.
			var settings = new LevelEditorSettings { trackLengthInMetres = 300, levelTier = 2, levelCost = 150 };
			var race = (RaceLogicModifier)LevelModifier.FactoryCreate(Type.RaceLogic, 0, 300);
			race.distanceBetweenCheckpoints = 80;
			settings.modifiers.Add(race);
			LevelEditorSettings.LoadData(settings);
			var landscape = new SplineLandscape();
			landscape.LoadEnvironment("Mountains");
			LevelDefinition<SplineLandscape> level = new LevelGenerator().CreateLevel("Test Run", 0.01f, 15f, 200, 0.1f, landscape);
			// The 300 m track with the third argument 15 gives 300 / 15 + 1 = 21 nodes. The same
			// rule in TrackMeshTests gives 300 / 25 + 1 = 13.
			Assert.Equal(21, landscape.nodes.Count);

			Assert.True(LevelDefinition<SplineLandscape>.SaveToFile("Mine.txt", level));
			string text = File.ReadAllText(Path.Combine(Host.DataPath, "Resources", "Levels", "Mine.txt"));
			// spriteSheetName is left out of the saved text.
			Assert.DoesNotContain("spriteSheetName", text);
			// The same saved text is copied to the device folder, so all three loaders read
			// identical data.
			File.Copy(Path.Combine(Host.DataPath, "Resources", "Levels", "Mine.txt"), Path.Combine(Host.PersistentDataPath, "Levels", "Mine.txt"));

			foreach (var loaded in new[] {
				LevelDefinition<SplineLandscape>.LoadFromFile("Mine.txt"),
				LevelDefinition<SplineLandscape>.LoadFromDeviceFile("Mine.txt"),
				LevelDefinition<SplineLandscape>.LoadFromResource("Mine") })
			{
				Assert.Equal("Test Run", loaded.name);
				Assert.Equal(2, loaded.tier);
				Assert.Equal(150, loaded.cost);
				SplineLandscape l = loaded.level;
				// Each node is reduced to one vector, the sum of its position and both tangents,
				// so geometry is compared in a single sequence.
				Assert.Equal(landscape.nodes.Select(n => n.pos + n.inTangent + n.outTangent), l.nodes.Select(n => n.pos + n.inTangent + n.outTangent));
				Assert.Equal(new[] { "startline", "checkpoint", "finishline" }, l.nodes.SelectMany(n => n.items).Select(i => i.itemName));
				Assert.IsType<RaceLogicModifier>(Assert.Single(l.creationSettings.modifiers));
				// the environment comes back by name
				Assert.Equal(6, l.Environment.items.Count);
				Assert.Equal("checkpoint", l.Environment.FindItemTemplate(l.nodes[8].items[0]).typeName);
			}

			// Truncated JSON, used to test parse failure in both the file and the resource loader.
			File.WriteAllText(Path.Combine(Host.DataPath, "Resources", "Levels", "Broken.txt"), "{ \"level\": [");
			Assert.Null(LevelDefinition<SplineLandscape>.LoadFromFile("Broken.txt"));
			Assert.Null(LevelDefinition<SplineLandscape>.LoadFromResource("Broken"));
			Assert.Null(LevelDefinition<SplineLandscape>.LoadFromFile("Missing.txt"));
			Assert.Null(LevelDefinition<SplineLandscape>.LoadFromDeviceFile("Missing.txt"));
			Assert.Null(LevelDefinition<SplineLandscape>.LoadFromResource("Missing"));
			// SaveToFile reports failure with false when the subfolder does not exist.
			Assert.False(LevelDefinition<SplineLandscape>.SaveToFile("NoFolder/Mine.txt", level));
		}
	}
}
