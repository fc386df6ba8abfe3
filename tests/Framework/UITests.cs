/*
 * Builds a camera and a UISystem for each test and checks how UI elements show, hide, take touches
 * and render text. Build stores the UI root in the static ui field, which the tests use as the
 * parent for screens. Add places each element at a world position and sets GameFont so text can
 * draw. Touches are placed by projecting a target's position through Camera.main, and Shown reads
 * drawn text back by matching glyph quads to the font's sprites.
 */
using System.Collections.Generic;
using System.Linq;
using GarviRio;
using GarviRio.Font;
using GarviRio.Sprite;
using GarviRio.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests.Framework
{
	public class UITests
	{
		/// <summary>
		/// This is the UI root from the latest Build, so Build must run before tests parent
		/// elements to it.
		/// </summary>
		static Transform ui;

		// A camera 5 units high from its centre (1 unit = 72 px) and a UI root holding the UISystem.
		internal static UISystem Build()
		{
			TestHost.Reset();
			Sheets.Load();
			new GameObject("Main Camera", typeof(Camera), typeof(CameraWarpController)).transform.position = new Vector3(0, 0, -10);
			ui = new GameObject("UI", typeof(UISystem)).transform;
			return ui.GetComponent<UISystem>();
		}

		internal static T Add<T>(string name, Transform parent, float x = 0, float y = 0) where T : UIElement
		{
			var go = new GameObject(name);
			go.transform.parent = parent;
			// The position is set after parenting, so x and y are world coordinates whatever the
			// parent is.
			go.transform.position = new Vector3(x, y, 0);
			T element = go.AddComponent<T>();
			element.fontName = "GameFont";
			return element;
		}

		static UIButton Button(string name, Component parent, float x, float y, string message)
		{
			var button = Add<UIButton>(name, parent.transform, x, y);
			button.frameName = "Forest";
			button.onPressedMessage = message;
			return button;
		}

		// One frame of touches, a finger on each target (dx pixels to its right).
		internal static void Touch(TouchPhase phase, float dx, params Component[] targets)
		{
			// Finger ids follow the order of the targets, starting at 0.
			Host.SetTouches(targets.Select((target, i) =>
			{
				Vector3 p = Camera.main.WorldToScreenPoint(target.transform.position);
				return TestHost.Touch(i, p.x + dx, p.y, phase);
			}).ToArray());
			// The step delivers the touches, so each call is one frame of input.
			Host.Step(0.1f);
		}

		static void Tap(Component target) { Touch(TouchPhase.Began, 0, target); }

		static UIEffect Effect(UIEffect.EffectType type, float finish)
		{
			// Every effect built here uses an effectScale of 2.
			return new UIEffect { effectType = type, finish = finish, effectScale = 2 };
		}

		// The characters the glyph sprites below an element show, read back from their meshes' UVs.
		static string Shown(Component e)
		{
			var font = FontManager.Instance.GetFont("GameFont");
			// Only direct children count. A child's uv[0] is matched to a glyph by its u minimum
			// and flipped v maximum, so characters with no sprite, such as space, never appear.
			return string.Concat(e.GetComponentsInChildren<MeshFilter>().Where(m => m.transform.parent == e.transform).Select(m =>
				font.characters.First(c => c.Value.sprite != null && new Vector2(c.Value.sprite.uvMin.x, 1 - c.Value.sprite.uvMax.y) == m.sharedMesh.uv[0]).Key));
		}

		[Fact]
		public void ScreensShowAndHideThroughTheirEffectsAndButtonsReachTheirControllers()
		{
			UISystem system = Build();
			var rating = Add<RequestRatingController>("RequestRatingDialog", ui);
			rating.showEffects.Add(Effect(UIEffect.EffectType.ScaleIn, 0.4f));
			rating.hideEffects.Add(Effect(UIEffect.EffectType.SlideToBottom, 0.4f));
			var cancel = Button("Cancel", rating, 0, -2, "Cancel");
			cancel.activateEffects.Add(Effect(UIEffect.EffectType.Bounce, 0.2f));
			var menu = Add<UIController>("MainMenu", ui);
			var rate = Button("Rate", menu, 0, 2, "RequestRatingDialog");
			system.initialBaseElement = rating;
			GameDatabase.Instance.SetValue(MainMenuController.numberOfViewsGameDatabaseKey, 3);

			Host.Step(0.1f);
			Assert.Same(cancel, UISystem.Element("Cancel"));
			// ScaleIn over 0.4 s reaches a scale of 0.1 / 0.4 = 0.25 after the first step.
			Assert.Equal(0.25f, rating.transform.localScale.x, 3);
			Assert.False(rating.IsIdle);
			// Only the base element shows, and MainMenu starts hidden.
			Assert.True(menu.IsHidden);
			Host.Step(4, 0.1f);
			Assert.True(rating.IsIdle);
			Assert.Equal(1f, rating.transform.localScale.x);

			// Cancel: bounce, then RequestRatingController counts the view and navigates to MainMenu
			Tap(cancel);
			// The bounce runs first, so the view count is still 3 in the tap frame and becomes 4
			// one step later.
			Assert.Equal(3, GameDatabase.Instance.GetValue<int>(MainMenuController.numberOfViewsGameDatabaseKey));
			Host.Step(0.1f);
			Assert.Equal(4, GameDatabase.Instance.GetValue<int>(MainMenuController.numberOfViewsGameDatabaseKey));
			Host.Step(0.1f);
			// One 0.1 s step into the 0.4 s SlideToBottom, the dialog sits 0.5 below its place.
			Assert.Equal(-0.5f, rating.transform.position.y, 3);
			Assert.False(rating.IsHidden);
			Host.Step(4, 0.1f);
			Assert.True(rating.IsHidden && cancel.IsHidden);
			// Once hidden, the screen's position is back at 0 and its children are hidden too.
			Assert.Equal(0f, rating.transform.position.y, 3);
			Assert.True(menu.IsIdle && rate.IsIdle);

			// A button naming a screen: the base UIController navigates there
			Tap(rate);
			// The named screen starts showing in the tap frame, and the menu hides by the next
			// step.
			Assert.False(rating.IsHidden || cancel.IsHidden);
			Host.Step(0.1f);
			Assert.True(menu.IsHidden);
		}

		[Fact]
		public void DialogButtonsReachTheModalListnerAndOnlyTheDialogTakesInput()
		{
			UISystem system = Build();
			new GameObject("SoundManager", typeof(SoundManager));
			var menu = Add<MainMenuController>("MainMenu", ui);
			menu.cameraWarpPoint = new GameObject("MenuView", typeof(CameraWarpPoint)).GetComponent<CameraWarpPoint>();
			menu.cameraWarpPoint.transform.position = new Vector3(0, 0, -10);
			var next = Button("NextLevel", menu, -3, 0, "SetNextLevel");
			next.gameDatabaseValue = "Level02";
			Add<ConfirmPurchaseController>("ConfirmPurchase", ui);
			var funds = Add<InsufficientFundsController>("InsufficientFunds", ui);
			Button("Pick", funds, 3, 0, "SetNextLevel").gameDatabaseValue = "Level03";
			system.initialBaseElement = menu;
			Host.Step(0.1f);
			// The base element acts as the modal listener while no dialog is shown.
			Assert.Same(menu, system.ModalListner);

			MainMenuController.ShowInsufficientFundsDialog();
			Host.Step(0.1f);
			Assert.Same(funds, system.ModalDialog);
			Tap(next);
			// While the funds dialog is modal, a button on MainMenu is ignored.
			Assert.Null(GameDatabase.Instance.GetValue("NextLevelName"));
			Tap(UISystem.Element("Pick"));
			// SetNextLevel writes the button's gameDatabaseValue under NextLevelName.
			Assert.Equal("Level03", GameDatabase.Instance.GetValue("NextLevelName"));

			MainMenuController.HideInsufficientFundsDialog();
			// Hiding clears the modal dialog without waiting for a step.
			Assert.Null(system.ModalDialog);
			Tap(next);
			Assert.Equal("Level02", GameDatabase.Instance.GetValue("NextLevelName"));
		}

		[Fact]
		public void LabelShowsTheTextOfItsDatabaseKey()
		{
			UISystem system = Build();
			var label = Add<UILabel>("PlayerName", ui);
			label.gameDatabaseKey = "PlayerName";
			system.initialBaseElement = label;
			GameDatabase.Instance.SetValue("PlayerName", "Ann Bo");
			Host.Step(0.1f);
			Assert.Equal("Ann Bo", label.TextValue);
			// TextValue keeps the space, but no glyph is drawn for it.
			Assert.Equal("AnnBo", Shown(label));

			GameDatabase.Instance.SetValue("PlayerName", "Cy");
			// The label shows the new database value within two steps.
			Host.Step(2, 0.1f);
			Assert.Equal("Cy", Shown(label));
		}

		[Fact]
		public void ToggleWritesItsKeyAndThePauseMenuAppliesIt()
		{
			UISystem system = Build();
			new GameObject("SoundManager", typeof(SoundManager));
			var pause = Add<PauseMenuController>("PauseMenu", ui);
			UIToggle[] toggles = new[] { "Sound", "Music" }.Select((name, i) =>
			{
				var toggle = Add<UIToggle>(name, pause.transform, 4 * i, 0);
				toggle.frameName = "Upgrade_off";
				toggle.gameDatabaseKey = name + "Enabled";
				// Both keys start true, so each toggle begins in the on state.
				GameDatabase.Instance.SetValue(name + "Enabled", true);
				return toggle;
			}).ToArray();
			pause.soundToggle = toggles[0];
			pause.musicToggle = toggles[1];
			system.initialBaseElement = pause;
			Host.Step(0.1f);
			Assert.True(toggles[0].toggleState);

			Tap(toggles[0]);
			// The tap writes the flipped state to the toggle's key, SoundManager follows in the
			// same frame, and OnToggleOff is processed.
			Assert.False(GameDatabase.Instance.GetValue<bool>("SoundEnabled"));
			Assert.False(SoundManager.Instance.SoundEnabled);
			Assert.Contains(Host.Log, l => l.EndsWith("Processing message:OnToggleOff"));
			// Three steps pass before the second tap turns sound back on, and MusicEnabled is
			// never changed.
			Host.Step(3, 0.1f);
			Tap(toggles[0]);
			Assert.True(GameDatabase.Instance.GetValue<bool>("SoundEnabled"));
			Assert.True(SoundManager.Instance.SoundEnabled);
			Assert.True(GameDatabase.Instance.GetValue<bool>("MusicEnabled"));
		}

		[Fact]
		public void RepeatButtonIsHeldWhileATouchStaysOnIt()
		{
			UISystem system = Build();
			var gas = Add<UIRepeatButton>("Accelerate", ui, 4, -2);
			gas.frameName = "Forest";
			system.initialBaseElement = gas;
			Host.Step(0.1f);
			var held = new List<bool>();
			// The touch lands 0, 30 and then 40 screen pixels right of the button's centre, and
			// only the last offset stops the hold.
			foreach (float dx in new[] { 0f, 30f, 40f })
			{
				Touch(TouchPhase.Stationary, dx, gas);
				held.Add(gas.ButtonHeld);
			}
			// A frame with no touches releases the button.
			Host.Step(0.1f);
			held.Add(gas.ButtonHeld);
			Assert.Equal(new[] { true, true, false, false }, held);
		}

		[Fact]
		public void NumericDisplayShowsItsValue()
		{
			UISystem system = Build();
			var coins = Add<UINumericDisplay>("Coins", ui);
			system.initialBaseElement = coins;
			Host.Step(0.1f);
			// A fresh display shows 0.
			Assert.Equal("0", Shown(coins));
			coins.Value = 42;
			Host.Step(0.1f);
			Assert.Equal("42", coins.TextValue);
			Assert.Equal("42", Shown(coins));

			// a leading text's space takes no sprite
			var lives = Add<UINumericDisplay>("Lives", coins.transform);
			lives.leadingText = "x ";
			lives.InitUI();
			lives.Value = 12;
			Host.Step(0.1f);
			Assert.Equal("x 12", lives.TextValue);
			// The space in "x " counts in TextValue but draws nothing.
			Assert.Equal("x12", Shown(lives));
		}

		[Fact]
		public void TimeDisplayShowsMinutesSecondsAndHundredths()
		{
			UISystem system = Build();
			var clock = Add<UITimeDisplay>("RaceTime", ui);
			system.initialBaseElement = clock;
			Host.Step(0.1f);
			clock.Time = 75.5f;
			// 75.5 s is 1 min 15.5 s, shown as two-digit minutes and seconds with two decimals.
			Assert.Equal("01:15.50", clock.TextValue);
			Assert.Equal("01:15.50", Shown(clock));
		}

		[Fact]
		public void SegmentMeterLightsSegmentsForItsValues()
		{
			UISystem system = Build();
			var meter = Add<UISegmentMeter>("Power", ui);
			meter.numSegments = 4;
			meter.totalValue = 4;
			meter.spriteNameOn = "Upgrade_onpower";
			meter.spriteNameSecondary = "Upgrade_ongrip";
			meter.spriteNameOff = "Upgrade_off";
			system.initialBaseElement = meter;
			Host.Step(0.1f);
			meter.SetValue(1, 2, 4);
			var segments = meter.GetComponentsInChildren<WorldSprite>();
			// With SetValue(1, 2, 4), the first segment uses the primary sprite, the second the
			// secondary sprite, and the rest the off sprite.
			Assert.Equal(new[] { "Upgrade_onpower", "Upgrade_ongrip", "Upgrade_off", "Upgrade_off" }, segments.Select(s => s.Sprite.name));
			// The fourth segment sits 3 units up the meter's local y.
			Assert.Equal(3f, segments[3].transform.localPosition.y);

			meter.RequestHide();
			Host.Step(0.1f);
			Assert.True(meter.IsHidden);
			// Hiding removes the segment sprites entirely.
			Assert.Empty(meter.GetComponentsInChildren<WorldSprite>());
		}

		[Fact]
		public void ListSelectorRaisesNewItemsAsItsButtonsStepThroughTheList()
		{
			UISystem system = Build();
			var garage = Add<UIController>("Garage", ui);
			var selector = Add<UIListSelector>("Items", garage.transform);
			var previous = Button("PreviousItem", selector, -3, 0, "");
			// Both buttons send an empty message, and the test relies on their PreviousItem and
			// NextItem names.
			var next = Button("NextItem", selector, 3, 0, "");
			system.initialBaseElement = garage;
			Host.Step(0.1f);
			var seen = new List<string>();
			selector.OnNewItemGenerated += (item, e) => seen.Add(e.listItemIndex + ":" + item);
			// Starting at index 1 raises Wheels at once.
			selector.CreateItemList(new List<object> { "Car", "Wheels", "Engine" }, 1);
			Tap(next);
			Tap(next);
			Tap(previous);
			// Next from the last item wraps to index 0, and Previous from index 0 wraps to the
			// last item.
			Assert.Equal(new[] { "1:Wheels", "2:Engine", "0:Car", "2:Engine" }, seen);
		}
	}
}
