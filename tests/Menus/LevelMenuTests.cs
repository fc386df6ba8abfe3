/*
 * Checks the level pickers built from the level headers. The tier selector shows each tier's
 * completion and opens the racing level list for that tier. That list shows per-level state and
 * handles purchases and level starts. The level header loader reads the text files in the editor
 * and one header file on a device. The paged level menu prices or locks levels against the coins
 * held.
 */
using System.IO;
using System.Linq;
using GarviRio;
using GarviRio.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests.Menus
{
	public class LevelMenuTests
	{
		[Fact]
		public void TierMenuShowsTiersWithTheirCompletionAndOpensTheLevelMenu()
		{
			Menu.Start(RouteController.databaseKey, "TierMenu", "Level01_Cleared", true);
			// With only Level01 cleared, Forest shows 50%.
			Assert.Equal("Forest 50%", Menu.Text("TierName") + " " + Menu.Text("TierPercent"));
			Assert.Equal("Forest", Menu.Element("TierSelectorButton").frameName);
			Menu.Tap("NextItem");
			Assert.Equal("Snow 0%", Menu.Text("TierName") + " " + Menu.Text("TierPercent"));
			Menu.Tap("TierSelectorButton");
			Menu.Step(2);
			Assert.Equal("RacingLevelMenu", Menu.Shown);
			Assert.Equal("Snow", Menu.Text("RacingLevelTier"));
			// The second button under the price's parent carries the level's name, so the list
			// opened on Snow starts with Snow Drift.
			Assert.Equal("Snow Drift", Menu.Element("ItemPrice").transform.parent.GetComponentsInChildren<UIButton>()[1].name);
		}

		[Fact]
		public void RacingLevelMenuOffersPurchaseOrInsufficientFundsAndShowsClearedLevels()
		{
			Menu.Start(RouteController.databaseKey, "RacingLevelMenu", CoinsManager.TotalCoinsDatabaseKey, 150,
				"Level01_Cleared", true, "Level03_Cleared", true, "Level03_BestTime", 75.5f, "Level04_Purchased", true);
			// A cleared level with no best time saved shows "Completed!" in place of a price.
			Assert.Equal("Completed!", Menu.Text("ItemPrice"));
			Menu.Tap("NextItem");
			Assert.Equal("~ 100", Menu.Text("ItemPrice"));
			Menu.Tap("Pine Ridge");
			Assert.Equal("Would you like to purchase this level?", Menu.Text("ConfirmMessage"));
			Menu.Tap("ConfirmOK");
			// After a purchase the price text is empty, and 150 less 100 leaves 50 coins.
			Assert.Equal("", Menu.Text("ItemPrice"));
			Assert.True(Menu.Saved<bool>("Level02_Purchased"));
			Assert.Equal(50, CoinsManager.GetTotalCoins());

			// Changing the last shown tier in the database decides which tier the selector reopens
			// on after going back.
			GameDatabase.Instance.SetValue("RacingLevelMenu_LastShownTier", 2);
			Menu.Tap("RacingLevelBack");
			Menu.Step(2);
			Menu.Tap("TierSelectorButton");
			Menu.Step(2);
			Assert.Equal("Dune Hop ~ 500", Menu.Element("ItemPrice").transform.parent.GetComponentsInChildren<UIButton>()[1].name + " " + Menu.Text("ItemPrice"));
			Menu.Tap("ItemPrice");
			// Dune Hop's 500 is more than the 50 coins left, so the funds dialog opens over the
			// menu.
			Assert.Equal("RacingLevelMenu, InsufficientFunds", Menu.Shown);
			Menu.Tap("FundsCancel");

			Menu.Tap("RacingLevelBack");
			Menu.Tap("PreviousItem");
			Menu.Tap("TierSelectorButton");
			Menu.Step(2);
			// Level03's best time of 75.5 seconds shows as minutes, seconds and hundredths:
			// "01:15.50".
			Assert.Equal("01:15.50", Menu.Text("ItemPrice"));
			Menu.Tap("NextItem");
			// Level04 is purchased but not cleared, so its price text is empty.
			Assert.Equal("", Menu.Text("ItemPrice"));
		}

		[Fact]
		public void SelectingALevelFadesOutSavesItsNameAndLoadsLevelLoading()
		{
			Menu.Start(RouteController.databaseKey, "RacingLevelMenu");
			Menu.Tap("First Hill");
			Assert.Equal("Menu", Application.loadedLevelName);
			// Steps one frame at a time, for at most 30 frames, until the fade-out loads another
			// scene.
			for (int i = 0; i < 30 && Application.loadedLevelName == "Menu"; i++)
				Menu.Step(1);
			Assert.Equal("LevelLoading", Application.loadedLevelName);
			Assert.Equal("Level01", Menu.Saved<string>("NextLevelName"));
		}

		[Fact]
		public void TheEditorParsesEveryLevelAndWritesTheHeadersTheDeviceReads()
		{
			string dataPath = TestHost.Reset();
			Directory.CreateDirectory(dataPath + "/Resources/Levels");
			foreach (string level in Directory.GetFiles(TestHost.Root + "/Assets/Resources/Levels"))
				File.Copy(level, dataPath + "/Resources/Levels/" + Path.GetFileName(level));
			// a level that fails to parse is left out
			File.WriteAllText(dataPath + "/Resources/Levels/Broken.txt", "{");
			Host.DataPath = dataPath;
			Host.IsEditor = true;
			// In the editor the level files are parsed directly and LevelHeaders.txt is written
			// into the data path.
			RacingLevelMenu.LoadLevelDefs();
			string[] editor = RacingLevelMenu.LevelDefs.Select(l => l.level + l.name + l.tier + l.cost).ToArray();
			Assert.Equal(File.ReadAllText(TestHost.Root + "/Assets/Resources/LevelHeaders.txt"), File.ReadAllText(dataPath + "/Resources/LevelHeaders.txt"));

			Host.IsEditor = false;
			// Clearing the private cache makes the next load read from scratch, this time as a
			// device that reads only the header file.
			TestHost.Forget(typeof(RacingLevelMenu), "levelDefs", null);
			RacingLevelMenu.LoadLevelDefs();
			Assert.Equal(editor, RacingLevelMenu.LevelDefs.Select(l => l.level + l.name + l.tier + l.cost).ToArray());
			// Seven levels remain, because Broken.txt fails to parse and is left out of both
			// lists.
			Assert.Equal(7, editor.Length);
			LevelMenuController.levelDefs = null;
			LevelMenuController.LoadLevelDefs();
			// LevelMenuController keeps its own cache. It is loaded here, then nulled again so
			// later tests start without it.
			Assert.Equal(4, LevelMenuController.levelDefs.Max(l => l.Value.tier));
			LevelMenuController.levelDefs = null;

			// on a device without the headers there are no levels to list
			File.Delete(dataPath + "/Resources/LevelHeaders.txt");
			TestHost.Forget(typeof(RacingLevelMenu), "levelDefs", null);
			RacingLevelMenu.LoadLevelDefs();
			Assert.Empty(RacingLevelMenu.LevelDefs);
		}

		[Fact]
		public void LevelMenuPagesTiersAndLocksLevelsPastTheFirstUnaffordable()
		{
			Menu.Start(RouteController.databaseKey, "LevelMenu", CoinsManager.TotalCoinsDatabaseKey, 300);
			Menu.Step(2);
			string[] names = { "First Hill", "Snow Drift", "Pine Ridge", "Ice Pass", "Dune Hop", "City Climb" };
			// With 300 coins, 100 and 250 are each affordable, while 500 is the first that is not.
			// Dune Hop still shows its price, and City Climb after it shows as locked.
			Assert.Equal(new[] { "First Hill", "Snow Drift", "{100", "{250", "{500", "  Locked" }, names.Select(n => Menu.Text(n)).ToArray());
			Assert.NotNull(Menu.Element("City Climb").ChildElements.Single(e => !e.IsHidden && e.name == "Locked"));
			Assert.Null(Menu.Element("Dune Hop").ChildElements.SingleOrDefault(e => !e.IsHidden && e.name == "Locked"));

			// Only the shown tier's buttons take input: Snow Drift is on tier 1's page
			Menu.Tap("Snow Drift");
			// Snow Drift sits on a page not shown, so the tap starts nothing and no next level is
			// saved.
			Assert.Null(GameDatabase.Instance.GetValue<string>("NextLevelName"));

			Menu.Tap("Pine Ridge");
			Assert.Equal("LevelMenu, ConfirmPurchase", Menu.Shown);
			Menu.Tap("ConfirmOK");
			Menu.Step(12);
			// The purchase flag is read back from the saved file as the string "true". 300 less
			// 100 leaves 200.
			Assert.Equal("true", Menu.Saved<string>("Level02_Purchased"));
			Assert.Equal(200, CoinsManager.GetTotalCoins());
			Assert.Equal("Pine Ridge", Menu.Text("Pine Ridge"));

			Menu.Tap("NextTier");
			// Sixty frames give the page change time to finish before the Snow tier's buttons are
			// tapped.
			Menu.Step(60);
			Assert.Equal("Snow", Menu.Text("TierTitle"));
			// A bare Program.Tap adds no frames, yet the level name is saved and LevelLoading is
			// loaded at once.
			Program.Tap("Snow Drift");
			Assert.Equal("Level03", GameDatabase.Instance.GetValue<string>("NextLevelName"));
			Assert.Equal("LevelLoading", Application.loadedLevelName);
		}
	}
}
