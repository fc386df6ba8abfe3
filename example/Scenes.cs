/*
 * Registers the four scene builders under their names, then builds scenes 0 and 1 in code. Each
 * builder makes GameObjects, adds components and fills the fields that the controllers read. The
 * generic helpers at the end make camera, objects, labels, buttons, toggles, selectors and meters
 * at local positions under a parent, with the shared frame sprites and font. The menu scene hangs
 * its UI under the camera. Every screen links to its warp point, its labels, its buttons and its
 * templates. RouteController is added while the UI root is inactive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarviRio;
using GarviRio.Sprite;
using GarviRio.UI;

// The scenes of the start, in build order, each built in code with the objects the project's classes look up by
// name or field (what Unity would load from a scene file). Scenes 0 "Splash" and 1 "Menu" are here; the race scenes
// are in RaceScenes.cs.
public static partial class Scenes
{
	/// <summary>
	/// The splash is told to load this sheet.
	/// </summary>
	public const string SpriteSheetName = "GameSprites";
	/// <summary>
	/// Every label, button and toggle these helpers make uses this font.
	/// </summary>
	public const string FontName = "GameFont";

	public static void Register()
	{
		// Scenes are registered in build order: Splash 0, Menu 1, LevelLoading 2, the race level
		// 3. "load <n>" picks by this order.
		Host.RegisterScene("Splash", BuildSplash);
		Host.RegisterScene("Menu", BuildMenu);
		Host.RegisterScene("LevelLoading", BuildLevelLoading);
		Host.RegisterScene(RaceSceneName, BuildRaceLevel);
	}

	/// <summary>
	/// GameAccount starts here and is kept across scenes; its seeding of TotalCoins stays unsaved, so the main menu's
	/// profile load drops it and the starting coins apply. The menu scene's own copy serves when that scene is played
	/// alone.
	/// </summary>
	public static void BuildSplash()
	{
		MakeCamera();
		new GameObject("GameAccount", typeof(GameAccount));

		UISystem ui = new GameObject("UI", typeof(UISystem)).GetComponent<UISystem>();
		UIElement loading = AddLabel(ui.transform, "LoadingMessage", 0, 0, "Loading");
		// The loading label is the element the UISystem starts with. The splash controller gets
		// the same label.
		ui.initialBaseElement = loading;

		SplashMenuController splash = new GameObject("Splash", typeof(SplashMenuController)).GetComponent<SplashMenuController>();
		splash.loadingMessageElement = loading;
		splash.spriteSheets.Add(SpriteSheetName);
	}

	public static void BuildMenu()
	{
		Camera camera = MakeCamera();
		// WarpToPoint copies a point's world position onto the camera. So every point sits at z
		// -10, the camera's own depth.
		camera.gameObject.AddComponent<CameraWarpController>();
		// The main menu and garage points both sit at the camera's start position, so going
		// between them leaves the camera still. The tier view is 60 units to the right, and the
		// level view also 20 units up.
		CameraWarpPoint menuView = MakeObject<CameraWarpPoint>("MainMenuView", null, 0, 0, -10);
		CameraWarpPoint garageView = MakeObject<CameraWarpPoint>("GarageView", null, 0, 0, -10);
		CameraWarpPoint tierView = MakeObject<CameraWarpPoint>("TierView", null, 60, 0, -10);
		CameraWarpPoint levelView = MakeObject<CameraWarpPoint>("LevelView", null, 60, 20, -10);

		new GameObject("GameAccount", typeof(GameAccount));
		new GameObject("SoundManager", typeof(SoundManager));
		new GameObject("FadeToBlack", typeof(FadeToBlack));

		VehicleSpawner spawner = MakeObject<VehicleSpawner>("VehicleSpawner", null, 0, -6, 5);
		GameObject menuSprites = new GameObject("MenuSprites");
		// The truck is a child of MenuSprites. The main menu gets that parent's transform as its
		// menuSprites.
		WorldSprite truck = MakeObject<WorldSprite>("Truck", menuSprites.transform, 8, -4, 5);
		truck.spriteName = "JumboRC";
		truck.size = new Vector2(6, 3);
		truck.createOnLoad = true;

		// The UI moves with the camera, so every screen stays in view wherever the camera warps.
		Transform ui = new GameObject("UI").transform;
		// The UI sits 10 units in front of the camera, so it is at world z 0 while the camera is
		// at z -10.
		ui.parent = camera.transform;
		ui.localPosition = new Vector3(0, 0, 10);

		// Main menu
		MainMenuController mainMenu = AddElement<MainMenuController>(ui, "MainMenu", 0, 0);
		mainMenu.cameraWarpPoint = menuView;
		mainMenu.menuSprites = menuSprites.transform;
		// Each main menu button's message is the name of a screen made below, such as TierMenu,
		// GarageMenu or LevelMenu, or a command such as UnlockAll or ApplicationQuit.
		AddButton(mainMenu.transform, "Play", -10, 6, "TierMenu");
		AddButton(mainMenu.transform, "Garage", -10, 4.5f, "GarageMenu");
		AddButton(mainMenu.transform, "Levels", -10, 3, "LevelMenu");
		AddButton(mainMenu.transform, "Shop", -10, 1.5f, "Store");
		AddButton(mainMenu.transform, "Debug", -10, 0, "DebugMenu");
		AddButton(mainMenu.transform, "UnlockAll", -10, -1.5f, "UnlockAll");
		// The value "NewLevel" is sent together with the SetNextLevel message.
		AddButton(mainMenu.transform, "SetNextLevel", -10, -3, "SetNextLevel").gameDatabaseValue = "NewLevel";
		AddButton(mainMenu.transform, "Quit", -10, -6, "ApplicationQuit");
		mainMenu.musicToggle = AddToggle(mainMenu.transform, "Music", 10, 6, "MusicEnabled");
		mainMenu.soundToggle = AddToggle(mainMenu.transform, "Sound", 10, 4.5f, "SoundEnabled");

		// Garage
		GarageController garage = AddElement<GarageController>(ui, "GarageMenu", 0, 0);
		garage.cameraWarpPoint = garageView;
		garage.spawner = spawner;
		garage.totalCoins = AddLabel(garage.transform, "GarageCoins", 10, 8, "");
		garage.upgradeItemSelector = AddSelector(garage.transform, "GarageItems", 0, 0);
		// ItemPrice and ItemTitle are children of the selector, so they show and hide with it.
		AddButton(garage.upgradeItemSelector.transform, "ItemPrice", 0, -3, "");
		AddLabel(garage.upgradeItemSelector.transform, "ItemTitle", 0, 3, "");
		garage.currentItemUpgradeElement = AddButton(garage.transform, "Upgrade", 10, -2, "");
		garage.upgradeText = AddLabel(garage.transform, "UpgradeText", 10, -1, "Upgrade");
		garage.upgradePrice = AddLabel(garage.transform, "UpgradePrice", 10, -3, "");
		// The three car meters and the upgrade meter each light their segments with the sprite
		// named here.
		garage.currentItemUpgradeMeter = AddMeter(garage.transform, "UpgradeMeter", 10, -5, "Upgrade_onhandling");
		garage.carHandlingMeter = AddMeter(garage.transform, "HandlingMeter", -14, 4, "Upgrade_onhandling");
		garage.carPowerMeter = AddMeter(garage.transform, "PowerMeter", -14, 3, "Upgrade_onpower");
		garage.carGripMeter = AddMeter(garage.transform, "GripMeter", -14, 2, "Upgrade_ongrip");
		AddButton(garage.transform, "GarageBack", -14, -8, "MainMenu");

		// Tiers and the levels of a tier
		TierMenu tierMenu = AddElement<TierMenu>(ui, "TierMenu", 0, 0);
		tierMenu.cameraWarpPoint = tierView;
		tierMenu.tierNameElement = AddLabel(tierMenu.transform, "TierName", 0, 7, "");
		tierMenu.tierPercentElement = AddLabel(tierMenu.transform, "TierPercent", 0, 5.5f, "");
		tierMenu.tierSelector = AddSelector(tierMenu.transform, "TierSelector", 0, -1);
		AddButton(tierMenu.transform, "TierBack", -14, -8, "MainMenu");

		RacingLevelMenu levelMenu = AddElement<RacingLevelMenu>(ui, "RacingLevelMenu", 0, 0);
		levelMenu.cameraWarpPoint = levelView;
		levelMenu.totalCoins = AddLabel(levelMenu.transform, "RacingLevelCoins", 10, 8, "");
		levelMenu.tierNameElement = AddLabel(levelMenu.transform, "RacingLevelTier", 0, 8, "");
		levelMenu.levelSelector = AddSelector(levelMenu.transform, "LevelSelector", 0, 0);
		levelMenu.currentLevelMenu = AddElement<UIElement>(levelMenu.transform, "CurrentLevel", 0, 0);
		// This ItemPrice has the same name as the garage's one. Program.Tap takes the first shown
		// element it finds with a name, so with names used twice (ItemPrice, Restart, Quit, Music,
		// Sound) the one it taps depends on which of them is shown.
		AddButton(levelMenu.currentLevelMenu.transform, "ItemPrice", 0, -5, "");
		AddButton(levelMenu.transform, "RacingLevelBack", -14, -8, "TierMenu");

		// The older level menu: one page of level buttons per tier
		LevelMenuController levels = AddElement<LevelMenuController>(ui, "LevelMenu", 0, 0);
		// Levels picked from this menu go to scene 2, the loading scene.
		levels.levelSceneName = "LevelLoading";
		levels.backButton = AddButton(levels.transform, "LevelsBack", -14, -8, "MainMenu");
		levels.buyButton = AddButton(levels.transform, "LevelsBuy", 14, -8, "Store");
		levels.prevTier = AddButton(levels.transform, "PrevTier", -6, -8, "TierPrev");
		levels.nextTier = AddButton(levels.transform, "NextTier", 6, -8, "TierNext");
		levels.totalCoins = AddLabel(levels.transform, "LevelsCoins", 12, 8, "");
		levels.tierTitle = AddLabel(levels.transform, "TierTitle", 0, -5, "");
		levels.tierNames = new string[] { "Forest", "Snow", "Desert", "City", " Forest Extreme" };
		// There is one crumb per tier name. With five names, crumb t sits at x = -3 + 2t, from -3
		// up to 5, and sends "Tier0" to "Tier4".
		levels.tierCrumbs = new UIElement[levels.tierNames.Length];
		for (int t = 0; t < levels.tierNames.Length; t++)
		{
			levels.tierCrumbs[t] = AddButton(levels.transform, "Crumb" + t, -3 + t * 2, -6.5f, "Tier" + t);
			// Each crumb is shrunk from AddButton's 4x1 frame to 1.5x1, so the crumbs 2 units
			// apart do not overlap.
			levels.tierCrumbs[t].GetComponent<WorldSprite>().size = new Vector2(1.5f, 1);
		}
		levels.tierMarker = AddLabel(levels.transform, "TierMarker", 0, -7.3f, "^");

		// Store, debug menu and dialogs
		PurchaseController store = AddElement<PurchaseController>(ui, "Store", 0, 0);
		// Both purchase buttons send Store_Purchase. Their gameDatabaseValue holds the product id.
		AddButton(store.transform, "StoreCoins", 0, 3, "Store_Purchase").gameDatabaseValue = "coins_pack1";
		AddButton(store.transform, "StoreAdFree", 0, 1.5f, "Store_Purchase").gameDatabaseValue = "adfree";
		AddButton(store.transform, "StoreRestore", 0, 0, "Store_Restore");
		AddButton(store.transform, "StoreBack", -14, -8, "MainMenu");
		// The sticker stays hidden when the store opens. Only code shows it.
		store.adFreeStickers = new UIElement[] { AddLabel(store.transform, "AdFreeSticker", 5, 1.5f, "No ads!") };
		store.adFreeStickers[0].showWithParent = false;

		DebugMenuController debug = AddElement<DebugMenuController>(ui, "DebugMenu", 0, 0);
		debug.totalCoins = AddLabel(debug.transform, "DebugCoins", 10, 8, "");
		string[] debugMessages = { "maxcoins", "addcoins", "nocoins", "eraseprofile", "explode", "fire", "testlaunchmarket", "testofferpromo" };
		for (int i = 0; i < debugMessages.Length; i++)
		{
			// There are eight debug buttons, named "Debug_" plus their message. They run down from
			// y 6 in steps of 1.5, so the last is at y -4.5.
			AddButton(debug.transform, "Debug_" + debugMessages[i], -10, 6 - i * 1.5f, debugMessages[i]);
		}
		AddButton(debug.transform, "DebugBack", -14, -8, "MainMenu");

		RequestRatingController rating = AddElement<RequestRatingController>(ui, "RequestRatingDialog", 0, 0);
		AddLabel(rating.transform, "RatingMessage", 0, 3, "Please rate us!");
		AddButton(rating.transform, "RatingOK", -5, -2, "OK");
		AddButton(rating.transform, "RatingAlready", 0, -2, "Already");
		AddButton(rating.transform, "RatingCancel", 5, -2, "Cancel");

		OfferPromotionController promo = AddElement<OfferPromotionController>(ui, "OfferPromoDialog", 0, 0);
		AddLabel(promo.transform, "PromoMessage", 0, 3, "Coins offer!");
		AddButton(promo.transform, "PromoOK", -3, -2, "OK");
		AddButton(promo.transform, "PromoCancel", 3, -2, "Cancel");

		// The confirm dialog is an InsufficientFundsController too, so it fills the same message
		// and price fields. It has no buy-coins button.
		ConfirmPurchaseController confirm = AddElement<ConfirmPurchaseController>(ui, "ConfirmPurchase", 0, 0);
		confirm.message = AddLabel(confirm.transform, "ConfirmMessage", 0, 2, "");
		confirm.price = AddLabel(confirm.transform, "ConfirmPrice", 0, 0.5f, "");
		AddButton(confirm.transform, "ConfirmOK", -3, -2, "OK");
		AddButton(confirm.transform, "ConfirmCancel", 3, -2, "Cancel");

		InsufficientFundsController funds = AddElement<InsufficientFundsController>(ui, "InsufficientFunds", 0, 0);
		funds.message = AddLabel(funds.transform, "FundsMessage", 0, 2, "Not enough coins");
		funds.price = AddLabel(funds.transform, "FundsPrice", 0, 0.5f, "");
		funds.buyCoinsButton = AddButton(funds.transform, "FundsBuyCoins", -3, -2, "Store");
		AddButton(funds.transform, "FundsCancel", 3, -2, "Cancel");

		// Templates the menus clone; they stay hidden
		UIButton category = AddButton(ui, "CategoryTemplate", 0, -30, "");
		category.GetComponent<WorldSprite>().size = new Vector2(3, 3);
		UIButton garageItem = AddButton(ui, "GarageItemTemplate", 0, -30, "");
		garageItem.GetComponent<WorldSprite>().size = new Vector2(5, 5);
		UIButton levelItem = AddButton(ui, "LevelItemTemplate", 0, -30, "");
		levelItem.GetComponent<WorldSprite>().size = new Vector2(6, 6);
		AddLabel(ui, "LevelNameTemplate", 0, -30, "");
		UIButton levelButton = AddButton(ui, "LevelTemplate", 0, -30, "");
		levelButton.GetComponent<WorldSprite>().size = new Vector2(6, 0.8f);
		// Level buttons cloned from this template carry the key NextLevelName.
		levelButton.gameDatabaseKey = "NextLevelName";
		// The Locked label does not show when its button is shown.
		AddLabel(levelButton.transform, "Locked", 2, 0, "Locked").showWithParent = false;
		AddElement<UILabel>(ui, "LevelTemplate_Stats", 0, -30).fontName = FontName;

		// Unity wakes a scene's objects after they are all loaded with their fields: the UI root wakes last, so
		// RouteController reads its screens (and the profile the main menu loaded) in its Awake.
		ui.gameObject.SetActive(false);
		RouteController route = ui.gameObject.AddComponent<RouteController>();
		// The route controller gets the main menu as its default element, and gets the rating and
		// promo dialogs.
		route.defaultElement = mainMenu;
		route.ratingRequestElement = rating;
		route.promoOfferElement = promo;
		ui.gameObject.SetActive(true);
	}

	// ---- helpers to make scene objects ----

	public static Camera MakeCamera()
	{
		// All three scene builders use this camera. It sits at z -10 and its orthographic view is
		// 20 units tall.
		Camera camera = MakeObject<Camera>("Main Camera", null, 0, 0, -10);
		camera.orthographicSize = 10;
		return camera;
	}

	public static T MakeObject<T>(string name, Transform parent, float x, float y, float z) where T : Component
	{
		GameObject go = new GameObject(name);
		// A null parent leaves the object at the root, so its local position is its world
		// position.
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// A UI element of type T; with a frame size, it gets the WorldSprite its touch area comes from.
	/// </summary>
	public static T AddElement<T>(Transform parent, string name, float x, float y, float width = 0, float height = 0) where T : UIElement
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0);
		// Only an element given a width gets a WorldSprite, and with it a touch area. A height is
		// ignored without a width, and labels get neither.
		if (width > 0)
		{
			go.AddComponent<WorldSprite>().size = new Vector2(width, height);
		}
		// The WorldSprite is added before T, so it already exists by the time the element is
		// added.
		return go.AddComponent<T>();
	}

	public static UIElement AddLabel(Transform parent, string name, float x, float y, string text)
	{
		// Labels are plain UIElements that carry text and the font. They have no frame.
		UIElement label = AddElement<UIElement>(parent, name, x, y);
		label.text = text;
		label.fontName = FontName;
		return label;
	}

	/// <summary>
	/// A 4x1 button whose onPressedMessage is the message (or the name of the screen it opens).
	/// </summary>
	public static UIButton AddButton(Transform parent, string name, float x, float y, string message)
	{
		// A button's text is its name, which is also the name Program.Tap finds it by.
		UIButton button = AddElement<UIButton>(parent, name, x, y, 4, 1);
		button.frameName = "Button";
		button.frameNamePressed = "ButtonOn";
		button.onPressedMessage = message;
		button.text = name;
		button.fontName = FontName;
		return button;
	}

	public static UIToggle AddToggle(Transform parent, string name, float x, float y, string databaseKey)
	{
		UIToggle toggle = AddElement<UIToggle>(parent, name, x, y, 4, 1);
		toggle.frameName = "Button";
		toggle.frameNamePressed = "ButtonOn";
		// The toggle's database key names the setting it switches, such as MusicEnabled or
		// SoundEnabled.
		toggle.gameDatabaseKey = databaseKey;
		toggle.text = name;
		toggle.fontName = FontName;
		return toggle;
	}

	/// <summary>
	/// A list selector with its "PreviousItem" and "NextItem" buttons either side.
	/// </summary>
	public static UIListSelector AddSelector(Transform parent, string name, float x, float y)
	{
		UIListSelector selector = AddElement<UIListSelector>(parent, name, x, y);
		// The previous and next buttons sit 9 units either side of the selector's centre.
		AddButton(selector.transform, "PreviousItem", -9, 0, "");
		AddButton(selector.transform, "NextItem", 9, 0, "");
		return selector;
	}

	public static UISegmentMeter AddMeter(Transform parent, string name, float x, float y, string spriteOn)
	{
		UISegmentMeter meter = AddElement<UISegmentMeter>(parent, name, x, y);
		meter.spriteNameOn = spriteOn;
		meter.spriteNameOff = "Upgrade_off";
		// The meter's segments repeat every 0.6 units along x at half scale. Unlit segments show
		// Upgrade_off.
		meter.segmentOffset = new Vector3(0.6f, 0, 0);
		meter.scale = 0.5f;
		return meter;
	}
}
