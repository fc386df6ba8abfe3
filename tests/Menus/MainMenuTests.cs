/*
 * Checks the main menu flow. The splash scene preloads the sprite sheets, level headers and
 * vehicle parts before moving to the menu. A fresh profile gets default values. Music and sound
 * toggles are saved. Ads follow the ad-free flag. The views counter decides when the rating and
 * promotion dialogs open over the menu.
 */
using System.Reflection;
using GarviRio;
using GarviRio.Sprite;
using UnityEngine;
using Xunit;

namespace Game.Tests.Menus
{
	public class MainMenuTests
	{
		[Fact]
		public void SplashWarmsSheetsHeadersAndPartsThenLoadsTheMenu()
		{
			Menu.Profile();
			Host.LoadScene(0);
			Menu.Step(3);
			Assert.Equal("Splash", Application.loadedLevelName);
			Assert.StartsWith("Loading.", Menu.Text("LoadingMessage"));

			// Together with the first three, thirty frames are enough for the splash to finish and
			// load the menu.
			Menu.Step(27);
			Assert.Equal("Menu", Application.loadedLevelName);
			Assert.NotNull(SpriteSheet.FindSprite("JumboRC"));
			Assert.Equal(new[] { "Level01", "Level02", "Level03", "Level04", "Level05", "Level06", "Level07" }, RacingLevelMenu.LevelDefs.ConvertAll(l => l.level));
			// VehicleParts' private static instance is read by reflection to show the parts were
			// loaded.
			Assert.NotNull(typeof(VehicleParts).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
		}

		[Fact]
		public void MainMenuSeedsTheProfileAndSavesTheSoundAndMusicToggles()
		{
			Menu.Start();
			Assert.Equal("MainMenu", Menu.Shown);
			Assert.Equal("JumboRC", GameDatabase.Instance.GetValue<string>("SelectedVehicle"));
			// A profile holding nothing is seeded with JumboRC and 1000 coins.
			Assert.Equal(1000, CoinsManager.GetTotalCoins());
			Assert.True(((GarviRio.UI.UIToggle)Menu.Element("Music")).toggleState);
			Assert.True(AdMobUnityPlugin.AdsShown);

			Menu.Tap("Music");
			Assert.False(SoundManager.Instance.MusicEnabled);
			Assert.False(Menu.Saved<bool>("MusicEnabled"));
			Menu.Tap("Sound");
			Assert.False(SoundManager.Instance.SoundEnabled);
			Assert.False(Menu.Saved<bool>("SoundEnabled"));

			Menu.Tap("SetNextLevel");
			Assert.Equal("NewLevel", GameDatabase.Instance.GetValue<string>("NextLevelName"));
			Menu.Tap("UnlockAll");
			Assert.True(GameDatabase.Instance.GetValue<bool>("Level04_Purchased"));

			Menu.Tap("Quit");
			// Quit is not requested at the tap itself, only after twenty more frames.
			Assert.False(Host.QuitRequested);
			Menu.Step(20);
			Assert.True(Host.QuitRequested);
		}

		[Fact]
		public void AdFreeHidesTheAdsAndTheEditorLeavesThemAlone()
		{
			Menu.Start("AdFree", true);
			Assert.False(AdMobUnityPlugin.AdsShown);
			Host.IsEditor = true;
			AdMobUnityPlugin.AdsShown = true;
			MainMenuController.RefreshAdmobStatus(false);
			// In the editor the refresh leaves AdsShown as it was set, even though ads are being
			// turned off.
			Assert.True(AdMobUnityPlugin.AdsShown);
			// the editor's input is the mouse: the start's tap clicks
			Menu.Tap("Play");
			Assert.Equal("TierMenu", Menu.Shown);
		}

		// The rating request at view 10 and the promotion at view 22 open in the two tests below.
		[Fact]
		public void TheSavedRouteWinsAndIsResetAndAGivenRatingIsNotAskedAgain()
		{
			Menu.Start(RouteController.databaseKey, "GarageMenu");
			Assert.Equal("GarageMenu", Menu.Shown);
			Assert.Equal("MainMenu", GameDatabase.Instance.GetValue<string>(RouteController.databaseKey));
			// At 79 saved views with a rating already given, the main menu opens with no dialog.
			Menu.Start(MainMenuController.numberOfViewsGameDatabaseKey, 79, RequestRatingController.hasProvidedRatingKey, true);
			Assert.Equal("MainMenu", Menu.Shown);
		}

		[Fact]
		public void RatingRequestButtonsCountViewsAndSave()
		{
			Menu.Start(MainMenuController.numberOfViewsGameDatabaseKey, 9);
			Assert.Equal("RequestRatingDialog", Menu.Shown);
			Menu.Tap("RatingAlready");
			Assert.Equal("RequestRatingDialog", Menu.Shown);
			Assert.True(Menu.Saved<bool>(RequestRatingController.hasProvidedRatingKey));
			// 9 saved views become 10 on this start, which opens the dialog, and the button saves
			// 11.
			Assert.Equal(11, Menu.Saved<int>(MainMenuController.numberOfViewsGameDatabaseKey));

			Menu.Tap("RatingOK");
			Assert.Equal("market://details?id=com.PrireRio.StuntTruckRacing", Assert.Single(Host.OpenedUrls));
			Menu.Step(2);
			Assert.Equal("MainMenu", Menu.Shown);

			Menu.Start(MainMenuController.numberOfViewsGameDatabaseKey, 9);
			Menu.Tap("RatingCancel");
			Menu.Step(2);
			Assert.Equal("MainMenu", Menu.Shown);
			Assert.False(Menu.Saved<bool>(RequestRatingController.hasProvidedRatingKey));
			// Cancel saves the same view count but does not mark a rating as given.
			Assert.Equal(11, Menu.Saved<int>(MainMenuController.numberOfViewsGameDatabaseKey));
		}

		[Fact]
		public void PromotionAsksTheBillingStandInWhichGrantsNothing()
		{
			Menu.Start(MainMenuController.numberOfViewsGameDatabaseKey, 21, CoinsManager.TotalCoinsDatabaseKey, 5);
			Assert.Equal("OfferPromoDialog", Menu.Shown);
			Menu.Tap("PromoOK");
			Assert.Equal("coins_promo1", Assert.Single(AndroidPurchases.RequestedItems));
			// 21 saved views become 22, which opens the promotion. The OK button requests the coin
			// promotion item and saves 23.
			Assert.Equal(23, Menu.Saved<int>(MainMenuController.numberOfViewsGameDatabaseKey));
			// The request alone grants no coins: the total stays at 5.
			Assert.Equal(5, CoinsManager.GetTotalCoins());
			Menu.Step(2);
			Assert.Equal("MainMenu", Menu.Shown);

			Menu.Start(MainMenuController.numberOfViewsGameDatabaseKey, 21);
			Menu.Tap("PromoCancel");
			Menu.Step(2);
			Assert.Equal("MainMenu", Menu.Shown);
			Assert.Empty(AndroidPurchases.RequestedItems);
		}
	}
}
