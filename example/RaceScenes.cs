/*
 * Builds scene 2, which holds only a SceneLoader, and scene 3, the race level. The race level's
 * builder makes the camera first, since the background follows it and the UI root hangs under it.
 * It then adds the scene-wide services, builds the whole UI tree under an inactive root, and turns
 * the root back on. Last it adds the RacingLevel and hands it the HUD and the level editor.
 */
using UnityEngine;
using GarviRio;
using GarviRio.UI;

// The race scenes of the start: scene 2 "LevelLoading" and scene 3, the race level, each built with the objects the
// level's classes look up by name or field.
public static partial class Scenes
{
	/// <summary>
	/// Register files the race level under this name, so "load RacingLevel" reaches it.
	/// </summary>
	public const string RaceSceneName = "RacingLevel";

	public static void BuildLevelLoading()
	{
		new GameObject("SceneLoader", typeof(SceneLoader));
	}

	public static void BuildRaceLevel()
	{
		Camera camera = MakeCamera();
		// The background sits at z 20 and gets the main camera just made as its target camera.
		MakeObject<BackgroundCamera>("Background", null, 0, 0, 20).targetCamera = camera;

		new GameObject("PhysicsWorld", typeof(FSWorldComponent));
		new GameObject("SoundManager", typeof(SoundManager));
		new GameObject("FadeToBlack", typeof(FadeToBlack));

		// The UI moves with the camera; it wakes once built, as a scene's objects do
		GameObject uiRoot = new GameObject("UI");
		uiRoot.transform.parent = camera.transform;
		uiRoot.transform.localPosition = new Vector3(0, 0, 10);
		// The root goes inactive before UISystem is added, so neither it nor any element wakes
		// until the SetActive(true) after the editor menus.
		uiRoot.SetActive(false);
		uiRoot.AddComponent<UISystem>();
		Transform ui = uiRoot.transform;

		// HUD, with its prompts and the coins tally
		InGameHUDController hud = AddElement<InGameHUDController>(ui, "InGameHUD", 0, 0);
		// The HUD buttons run down the right edge, 1.5 units apart. With orthographicSize 10 the
		// view spans y -10 to 10.
		AddButton(hud.transform, "Pause", 14, 8, "");
		AddButton(hud.transform, "Editor", 14, 6.5f, "");
		AddButton(hud.transform, "Restart", 14, 5, "");
		hud.promptsParent = AddElement<UIElement>(hud.transform, "Prompts", 0, 0);
		// The intro label does not show when Prompts is shown. Only code shows it.
		AddLabel(hud.promptsParent.transform, "LevelIntro", 0, 4, "").showWithParent = false;
		CoinsTally tally = AddElement<CoinsTally>(hud.transform, "CoinsTally", -14, 8);
		tally.fontName = FontName;
		// The same tally is handed to the results screen below, so the HUD and the results share
		// one coin counter.
		hud.coinsTally = tally;

		PauseMenuController pause = AddElement<PauseMenuController>(ui, "PauseMenu", 0, 0);
		AddButton(pause.transform, "Resume", 0, 4, "");
		AddButton(pause.transform, "Restart", 0, 2.5f, "");
		AddButton(pause.transform, "Quit", 0, 1, "");
		AddButton(pause.transform, "TestFinished", 0, -0.5f, "");
		// These toggles use the same database keys as the main menu's toggles, so both screens set
		// the same settings.
		pause.musicToggle = AddToggle(pause.transform, "Music", 0, -2.5f, "MusicEnabled");
		pause.soundToggle = AddToggle(pause.transform, "Sound", 0, -4, "SoundEnabled");

		// Results
		PostGameMenuController results = AddElement<PostGameMenuController>(ui, "GameOver", 0, 0);
		// The header is a UILabel, unlike the plain UIElement labels that AddLabel makes.
		AddElement<UILabel>(results.transform, "GameOverHeader", 0, 7).fontName = FontName;
		// Win and Lose share one spot, (0, 5.5).
		results.winElement = AddLabel(results.transform, "Win", 0, 5.5f, "Well done!");
		results.loseElement = AddLabel(results.transform, "Lose", 0, 5.5f, "Try again");
		results.completionBonusElement = AddLabel(results.transform, "CompletionBonus", 0, 4, "");
		results.totalCoinsElement = AddLabel(results.transform, "TotalCoins", 0, 2.5f, "");
		foreach (UIElement shownByCode in new UIElement[] { results.winElement, results.loseElement, results.completionBonusElement, results.totalCoinsElement })
		{
			shownByCode.showWithParent = false;
		}
		results.restartButton = AddButton(results.transform, "Restart", -6, -4, "");
		AddButton(results.transform, "Garage", 0, -4, "");
		results.quitButton = AddButton(results.transform, "Quit", 6, -4, "");
		results.inGameCoinsTally = tally;
		// This is a local position for the shared tally: on the results screen it goes to (0, 1).
		results.coinsTallyTargetPos = new Vector3(0, 1, 0);

		// Level editor: node editing buttons, its file menu and the create-level menu
		SplineLandscapeEditor editor = AddElement<SplineLandscapeEditor>(ui, "SplineEditor", 0, 0);
		// SplineEditorUI shows together with the editor. FileMenu and CreateLevel stay hidden
		// until code shows them.
		Transform nodeEditing = AddElement<UIElement>(editor.transform, "SplineEditorUI", 0, 0).transform;
		AddButton(nodeEditing, "Previous", -14, -8, "");
		AddButton(nodeEditing, "Next", -9, -8, "");
		AddButton(nodeEditing, "FileButton", -14, 8, "");
		AddButton(nodeEditing, "Play", 9, -8, "");
		AddButton(nodeEditing, "Quit", 14, -8, "");
		UIElement fileMenu = AddElement<UIElement>(editor.transform, "FileMenu", 0, 0);
		fileMenu.showWithParent = false;
		AddButton(fileMenu.transform, "GenerateItems", -14, 6.5f, "");
		UIElement createLevel = AddElement<UIElement>(editor.transform, "CreateLevel", 0, 0);
		createLevel.showWithParent = false;
		// These buttons send their messages to the editor. The Mountains button's message is
		// EnvironmentSelected.
		AddButton(createLevel.transform, "Mountains", 0, 2, "EnvironmentSelected");
		AddButton(createLevel.transform, "Accept", -4, -2, "Accept");
		AddButton(createLevel.transform, "Cancel", 4, -2, "Cancel");

		uiRoot.SetActive(true);

		RacingLevel level = new GameObject("Level", typeof(RacingLevel)).GetComponent<RacingLevel>();
		level.hud = hud;
		level.landscapeEditor = editor;
		level.musicName = "racemusic";
	}
}
