/*
 * Checks the store and debug screens, both opened through the saved route. Store buttons request
 * billing items and a restore, and leave coins and the ad-free flag unchanged. Debug buttons
 * change the coins, spawn vehicle effects, open dialogs and erase the profile.
 */
using GarviRio;
using GarviRio.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests.Menus
{
	public class StoreTests
	{
		[Fact]
		public void StoreAsksTheBillingStandInAndShowsTheAdFreeSticker()
		{
			Menu.Start(RouteController.databaseKey, "Store", CoinsManager.TotalCoinsDatabaseKey, 10);
			Assert.False(Menu.Element("AdFreeSticker").IsHidden);
			Menu.Tap("StoreCoins");
			Menu.Tap("StoreAdFree");
			int restores = AndroidPurchases.RestoreRequests;
			Menu.Tap("StoreRestore");
			// Requests are recorded in tap order, and the restore button only raises the restore
			// count.
			Assert.Equal(new[] { "coins_pack1", "adfree" }, AndroidPurchases.RequestedItems);
			Assert.Equal(restores + 1, AndroidPurchases.RestoreRequests);
			Assert.Equal(10, CoinsManager.GetTotalCoins());
			Assert.False(GameDatabase.Instance.GetValue<bool>("AdFree"));

			Menu.Start(RouteController.databaseKey, "Store", "AdFree", true);
			// Element finds only shown elements, so with AdFree set the sticker is not found.
			Assert.Null(Menu.Element("AdFreeSticker"));
		}

		[Fact]
		public void DebugMenuSetsCoinsSparksTheVehicleOpensDialogsAndErasesTheProfile()
		{
			Menu.Start(RouteController.databaseKey, "DebugMenu", CoinsManager.TotalCoinsDatabaseKey, 5);
			Assert.Equal("~5", Menu.Text("DebugCoins"));
			Menu.Tap("Debug_maxcoins");
			Assert.Equal("~19999999", Menu.Text("DebugCoins"));
			Menu.Tap("Debug_addcoins");
			// One add is worth 10000: 19999999 becomes 20009999.
			Assert.Equal("~20009999", Menu.Text("DebugCoins"));
			Menu.Tap("Debug_nocoins");
			Assert.Equal(0, CoinsManager.GetTotalCoins());

			Menu.Tap("Debug_explode");
			Menu.Tap("Debug_fire");
			Transform vehicle = Host.Find<VehicleSpawner>("VehicleSpawner").Vehicle.transform;
			Assert.NotNull(vehicle.FindChild("EngineExplosion"));
			Assert.NotNull(vehicle.FindChild("EngineFire"));
			Menu.Step(40);
			// Within 40 frames the explosion effect is removed while the fire keeps burning.
			Assert.Null(vehicle.FindChild("EngineExplosion"));
			Assert.NotNull(vehicle.FindChild("EngineFire"));

			Menu.Tap("Debug_testlaunchmarket");
			Menu.Step(2);
			Assert.Equal("RequestRatingDialog", Menu.Shown);

			Menu.Start(RouteController.databaseKey, "DebugMenu", CoinsManager.TotalCoinsDatabaseKey, 5);
			Menu.Tap("Debug_testofferpromo");
			Menu.Step(2);
			Assert.Equal("OfferPromoDialog", Menu.Shown);

			Menu.Start(RouteController.databaseKey, "DebugMenu", "Level01_Cleared", true);
			// The erase is tapped without stepping, yet the splash scene is already loaded and the
			// route key is gone from the saved file.
			Program.Tap("Debug_eraseprofile");
			Assert.Equal("Splash", Application.loadedLevelName);
			Assert.Null(Menu.Saved<string>(RouteController.databaseKey));
			Menu.Step(30);
			Assert.Equal("MainMenu", Menu.Shown);
			Assert.False(GameDatabase.Instance.TryGetValue<bool>("Level01_Cleared", out bool cleared));
		}
	}
}
