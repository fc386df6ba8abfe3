/*
 * Drives the garage screen through taps and checks what it shows, what it charges and what it
 * saves. Each test opens the menu with a fresh profile holding a chosen coin total. It then moves
 * between the part categories and items and buys parts, upgrades or cars. Results are read from
 * the on-screen text, the live database, the saved profile and the spawned vehicle.
 */
using System.Linq;
using GarviRio;
using GarviRio.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests.Menus
{
	public class GarageTests
	{
		/// <summary>
		/// Storing the garage under the route key makes the start open on the garage instead of the
		/// main menu, with the given coins in the profile.
		/// </summary>
		static void OpenGarage(int coins)
		{
			Menu.Start(RouteController.databaseKey, "GarageMenu", CoinsManager.TotalCoinsDatabaseKey, coins);
		}

		/// <summary>
		/// Joins the shown item's title and price with a space. An owned or free item has an empty
		/// price, so its text ends in that space, as in "JumboRC ".
		/// </summary>
		static string Item { get { return Menu.Text("ItemTitle") + " " + Menu.Text("ItemPrice"); } }

		static int Meter(string name) { return Host.Find<UISegmentMeter>(name).value; }

		[Fact]
		public void CategoriesListTheirPartsForTheVehicleLevel()
		{
			OpenGarage(1000);
			Assert.Equal(4, Host.FindGameObject("Categories").transform.childCount);
			Assert.Equal("JumboRC ", Item);
			Menu.Tap("NextItem");
			Assert.Equal("BigFoot ~ 3000", Item);

			Menu.Tap("Wheels");
			Assert.Equal("Street ", Item);
			Menu.Tap("NextItem");
			Assert.Equal("Offroad ~ 1500", Item);
			Menu.Tap("NextItem");
			// A third NextItem lands back on Street, so JumboRC's wheel list has two entries and
			// the list wraps at its end.
			Assert.Equal("Street ", Item);

			// JumboRC lists no engines, so every engine of any level is offered; panel kits follow its list
			Menu.Tap("Engine");
			// PreviousItem on the first entry wraps round to the last one.
			Menu.Tap("PreviousItem");
			Assert.Equal("V8 ", Item);
			Menu.Tap("Panel Kit");
			Menu.Tap("PreviousItem");
			Assert.Equal("Flames ~ 800", Item);
		}

		[Fact]
		public void BuyingAfterConfirmationTakesTheCoinsAndTooFewCoinsOpenTheDialog()
		{
			OpenGarage(1000);
			Menu.Tap("Panel Kit");
			Menu.Tap("NextItem");
			// Tapping the button of an item that has a price raises a confirmation first, and
			// nothing is charged until ConfirmOK.
			Menu.Tap("Flames");
			Assert.Equal("GarageMenu, ConfirmPurchase", Menu.Shown);
			Assert.Equal("800", Menu.Text("ConfirmPrice"));
			Menu.Tap("ConfirmCancel");
			Menu.Step(2);
			Assert.Equal("GarageMenu", Menu.Shown);
			Assert.Equal(1000, CoinsManager.GetTotalCoins());
			Menu.Tap("Flames");
			Menu.Tap("ConfirmOK");
			Menu.Step(2);
			Assert.Equal("GarageMenu", Menu.Shown);
			// 1000 coins less the 800 price leaves 200. The kit is then flagged as bought and
			// fitted to JumboRC, so its price blanks.
			Assert.Equal(200, CoinsManager.GetTotalCoins());
			Assert.True(Menu.Saved<bool>("PanelKit_Flames_Purchased"));
			Assert.Equal("Flames", GameDatabase.Instance.GetValue<string>("JumboRCPanelKit"));
			Assert.Equal("Flames ", Item);

			Menu.Tap("Wheels");
			Menu.Tap("NextItem");
			Menu.Tap("Offroad");
			Assert.Equal("GarageMenu, InsufficientFunds", Menu.Shown);
			// Only the dialog takes input; its buy button opens the store
			Menu.Tap("GarageBack");
			Assert.Equal("GarageMenu, InsufficientFunds", Menu.Shown);
			Menu.Tap("FundsBuyCoins");
			Menu.Step(2);
			Assert.Equal("Store", Menu.Shown);
			// The dialog's store button only routes away: no purchase flag is written and the
			// coins stay at 200.
			Assert.False(GameDatabase.Instance.TryGetValue<bool>("Wheel_Offroad_Purchased", out bool bought));
			Assert.Equal(200, CoinsManager.GetTotalCoins());
		}

		[Fact]
		public void UpgradesAreChargedPerLevelUpToTheIncrementsAndRaiseTheMeters()
		{
			OpenGarage(3000);
			Menu.Tap("Engine");
			Assert.Equal(50, Meter("PowerMeter"));
			Assert.Equal("~250", Menu.Text("UpgradePrice"));
			// Each level costs 250 times its number. 250, 500, 750 and 1000 together take 2500 of
			// the 3000 coins, leaving 500.
			int[] coinsAfter = { 2750, 2250, 1500, 500 };
			for (int level = 1; level <= 4; level++)
			{
				Menu.Tap("Upgrade");
				Assert.Equal(level, GameDatabase.Instance.GetValue<int>("Engine_Stock_UpgradeLevel"));
				Assert.Equal(coinsAfter[level - 1], CoinsManager.GetTotalCoins());
				Assert.Equal(level, Host.Find<UISegmentMeter>("UpgradeMeter").value);
			}
			// torque 150 of 300 and speed 42.5 of 85 reach their maxima at level 4 of 4
			Assert.Equal(100, Meter("PowerMeter"));
			Menu.Step(2);
			// Once the last level is bought, the upgrade button hides after two more frames.
			Assert.True(Host.Find<UIButton>("Upgrade").IsHidden);
		}

		[Fact]
		public void ChoosingACarLoadsItsDefaultPartsAndTheMetersFollowTheSpawnedVehicle()
		{
			OpenGarage(5000);
			Assert.Equal(new[] { 60, 50, 60 }, new[] { Meter("HandlingMeter"), Meter("PowerMeter"), Meter("GripMeter") });
			// the second wheel is remembered, but the next car's wheel list holds one
			Menu.Tap("Wheels");
			Menu.Tap("NextItem");
			Menu.Tap("Car");
			Menu.Tap("NextItem");
			Menu.Tap("BigFoot");
			Menu.Tap("ConfirmOK");
			// BigFoot's 3000 is taken from 5000, leaving 2000.
			Assert.Equal(2000, CoinsManager.GetTotalCoins());
			Assert.Equal("BigFoot", Menu.Saved<string>("SelectedVehicle"));
			Assert.Equal("V8", GameDatabase.Instance.GetValue<string>("BigFootEngine"));
			Assert.Equal("Mud", GameDatabase.Instance.GetValue<string>("BigFootWheel"));
			VehicleSpawner spawner = Host.Find<VehicleSpawner>("VehicleSpawner");
			Assert.Equal("BigFoot", spawner.Vehicle.name);
			Assert.Equal("V8", spawner.VehicleDefinition.engine.name);
			// handling 0.8 of 1.4, torque 250/300 and speed 60/85, grip 0.8 of 1.4
			Assert.Equal(new[] { 80, 77, 80 }, new[] { Meter("HandlingMeter"), Meter("PowerMeter"), Meter("GripMeter") });

			Menu.Tap("Wheels");
			Assert.Equal("Mud ", Item);
			Menu.Tap("GarageBack");
			Menu.Step(2);
			Assert.Equal("MainMenu", Menu.Shown);
		}

		[Fact]
		public void AnEmptyCategoryLeavesTheOthersReachableAndAFailedListAppliesNothing()
		{
			OpenGarage(1000);
			// Emptying JumboRC's panel kit list leaves that category with no items to show.
			VehicleParts.Instance.vehicles.First(v => v.name == "JumboRC").availablePanelKits.Clear();
			Menu.Tap("Panel Kit");
			Menu.Tap("Wheels");
			Assert.Equal("Street ", Item);

			// no vehicle of that name: the engine list fails, and the wheel still shown stores nothing
			GameDatabase.Instance.SetValue("SelectedVehicle", "Nothing");
			Menu.Tap("Engine");
			Menu.Tap("Street");
			Assert.Null(GameDatabase.Instance.GetValue<string>("NothingEngine"));
		}

		[Fact]
		public void TheLastCategoryAndItemAreRemembered()
		{
			OpenGarage(1000);
			Menu.Tap("Wheels");
			Menu.Tap("NextItem");
			Menu.Tap("GarageBack");
			Menu.Step(2);
			Menu.Tap("Garage");
			// Reopening the garage from the main menu returns to the Wheels category and the
			// Offroad item last viewed.
			Assert.Equal("Offroad ~ 1500", Item);
			Assert.Equal("WheelOn", Host.FindGameObject("Categories").transform.FindChild("Wheels").GetComponent<UIButton>().frameName);
			Menu.Tap("Car");
			// The Car category starts at the selected vehicle, not at the last car browsed.
			Assert.Equal("JumboRC ", Item);
		}
	}
}
