/*
 * Plays the race scene through its level state machine. Each test builds a fresh profile, loads
 * the race scene and advances time in seconds. It checks the logged state transitions, the shown
 * UI elements, the music, physics and time scale. It also checks the saved results. Restarts must
 * create a new RacingLevel instance, quits must load the menu scene, and no test may log an
 * exception.
 */
using Game.Tests.Menus;
using GarviRio;
using GarviRio.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests.Race
{
	public class RaceTests
	{
		/// <summary>
		/// Shares the menu tests' frame length so that seconds convert to the same frame steps.
		/// </summary>
		const float Frame = Menu.Frame;

		// A fresh profile with the level to race, then the race scene as the example builds it.
		static void StartRace(string levelName)
		{
			Menu.Profile("NextLevelName", levelName, "TotalCoins", 500);
			Host.LoadScene(Scenes.RaceSceneName);
		}

		/// <summary>
		/// Rounds the frame count up, so at least the given time passes.
		/// </summary>
		static void Step(float seconds) { Menu.Step(Mathf.CeilToInt(seconds / Frame)); }
		static bool Shown(string name) { return !UISystem.Element(name).IsHidden; }
		static bool Logged(string line) { return Host.Log.Contains(line); }
		static AudioSource Music() { return Host.Find<AudioSource>("Music"); }

		static void AssertNoErrors()
		{
			// Any logged line holding "Exception" fails the test, including ones the game caught
			// and logged.
			Assert.DoesNotContain(Host.Log, l => l.Contains("Exception"));
		}

		[Fact]
		public void RaceRunsPausesFinishesRestartsAndQuits()
		{
			StartRace("Level01");
			Step(0.2f);
			Assert.True(Logged("[StateMachine] Level: Initialise -> PreGame"));
			Assert.NotNull(Host.FindGameObject("Landscape"));
			Step(0.5f);
			Assert.True(Logged("[StateMachine] Level: PreGame -> Playing"));
			Assert.True(Music().isPlaying);

			RacingLevel level = RacingLevel.Instance;
			level.PauseGame();
			// Pausing zeroes the time scale, disables the physics world and its component, and
			// stops the music. Resuming restores all three.
			Assert.Equal(0f, level.TimeScale);
			Assert.False(FSWorldComponent.instance.enabled);
			Assert.False(FSWorldComponent.PhysicsWorld.Enabled);
			Assert.False(Music().isPlaying);
			level.ResumeGame();
			Assert.Equal(1f, level.TimeScale);
			Assert.True(FSWorldComponent.instance.enabled && FSWorldComponent.PhysicsWorld.Enabled && Music().isPlaying);

			level.TestRaceFinished();
			Step(1.5f);
			Assert.False(Logged("[StateMachine] Level: Finished -> PostLevel"));
			Step(0.7f);
			// The move from Finished to PostLevel comes after 1.5 seconds and within 2.2 seconds
			// of the finish.
			Assert.True(Logged("[StateMachine] Level: Finished -> PostLevel"));
			Assert.True(Shown("GameOver"));

			level.RestartGame();
			Step(Frame);
			// A restart reloads the race scene, which creates a new RacingLevel instance.
			Assert.NotSame(level, RacingLevel.Instance);
			Assert.Equal(Scenes.RaceSceneName, Application.loadedLevelName);

			Step(Frame);
			RacingLevel.Instance.QuitToMenu();
			Step(Frame);
			Assert.Equal("Menu", Application.loadedLevelName);
			AssertNoErrors();
		}

		[Fact]
		public void HudPausesEditsTheTrackShowsPromptsAndRestartsAfterTheFade()
		{
			StartRace("Level01");
			Step(0.2f);
			Assert.True(Shown("LevelIntro"));
			Assert.Equal("First Hill!", UISystem.Element("LevelIntro").TextValue);
			Step(0.5f);
			// The level intro shows the level's name and is hidden again within 0.7 seconds.
			Assert.True(UISystem.Element("LevelIntro").IsHidden);

			Program.Tap("Pause");
			Assert.True(Logged("[StateMachine] Level: Playing -> Paused"));
			Assert.True(Shown("PauseMenu"));
			RacingLevel.Instance.ResumeGame();
			Step(0.1f);

			Program.Tap("Editor");
			Assert.True(Logged("[StateMachine] Level: Playing -> Editing"));
			SplineLandscapeEditor editor = RacingLevel.Instance.landscapeEditor;
			Assert.True(Shown("SplineEditorUI"));
			Assert.NotNull(Camera.main.GetComponent<LevelEditorCamera>());
			Assert.Equal(0, editor.currentlySelectedNode);
			Program.Tap("Next");
			Assert.Equal(1, editor.currentlySelectedNode);
			Program.Tap("Play");
			Assert.True(Logged("[StateMachine] Level: Editing -> PreGame"));
			// Leaving the editor for PreGame removes the editor camera component and hides the
			// spline editor UI.
			Assert.Null(Camera.main.GetComponent<LevelEditorCamera>());
			Assert.True(UISystem.Element("SplineEditorUI").IsHidden);
			Step(0.7f);
			Assert.True(Shown("InGameHUD"));

			RacingLevel before = RacingLevel.Instance;
			Program.Tap("Restart");
			Assert.Same(before, RacingLevel.Instance);
			Step(0.6f);
			// The restart keeps the same level until its fade ends, and a new instance exists
			// after 0.6 seconds.
			Assert.NotSame(before, RacingLevel.Instance);
			AssertNoErrors();
		}

		[Fact]
		public void ALevelWithNoFileIsCreatedInTheEditor()
		{
			StartRace("MyNewTrack");
			Step(0.5f);
			Assert.True(Logged("[StateMachine] Level: Initialise -> CreateLevel"));
			Assert.True(Logged("[LandscapeEditor] CreateLevelStateEnter"));
			Assert.True(Shown("CreateLevel"));
			SplineLandscapeEditor editor = RacingLevel.Instance.landscapeEditor;
			Assert.Empty(editor.targetLandscape.nodes);
			Host.Log.Clear();

			Program.Tap("Accept");
			// Accept with no environment chosen builds nothing.
			Assert.Empty(editor.targetLandscape.nodes);
			Program.Tap("Mountains");
			Program.Tap("Accept");
			Step(0.1f);
			Assert.NotEmpty(editor.targetLandscape.nodes);
			Assert.Equal("Mountains", editor.targetLandscape.environmentName);
			Assert.True(Logged("[StateMachine] Level: CreateLevel -> Editing"));
			Assert.True(UISystem.Element("CreateLevel").IsHidden);
			Assert.NotNull(Camera.main.GetComponent<LevelEditorCamera>());
			AssertNoErrors();
		}

		[Fact]
		public void PauseMenuResumesSavesTogglesRestartsQuitsAndFinishes()
		{
			StartRace("Level01");
			GameDatabase.Instance.SetValue("MusicEnabled", true);
			GameDatabase.Instance.SetValue("SoundEnabled", true);
			Step(0.8f);
			Program.Tap("Pause");
			Program.Tap("Music");
			Program.Tap("Sound");
			Assert.False(SoundManager.Instance.MusicEnabled || SoundManager.Instance.SoundEnabled);
			// The toggles are read back from the saved file as the strings "False".
			Assert.Equal("False", Menu.Saved<string>("MusicEnabled"));
			Assert.Equal("False", Menu.Saved<string>("SoundEnabled"));
			Program.Tap("Resume");
			Assert.True(Logged("[StateMachine] Level: Paused -> Playing"));

			RacingLevel before = RacingLevel.Instance;
			Program.Tap("Pause");
			Program.Tap("Restart");
			Step(0.6f);
			Assert.NotSame(before, RacingLevel.Instance);

			Step(0.8f);
			Program.Tap("Pause");
			Program.Tap("TestFinished");
			Assert.True(Logged("[StateMachine] Level: Paused -> Finished"));
			Assert.True(RacingLevel.Instance.levelCompleted);

			Host.Log.Clear();
			RacingLevel.Instance.PauseGame();
			// Pausing while in Finished makes no transition to Paused.
			Assert.False(Logged("[StateMachine] Level: Finished -> Paused"));
			Step(2.1f);
			RacingLevel.Instance.StartPlaying();
			Step(0.8f);
			Program.Tap("Pause");
			Program.Tap("Quit");
			Step(0.6f);
			Assert.Equal("Menu", Application.loadedLevelName);
			AssertNoErrors();
		}

		[Fact]
		public void ResultsShowTheClearBonusAndCoinsAndRouteBackToTheMenus()
		{
			StartRace("Level02");
			Step(0.8f);
			RacingLevel.Instance.TestRaceFinished();
			Step(2.1f);

			// Level02 costs 100: (100 / 5 + 100) doubled on the first clear, rounded down to 200
			Assert.Equal("Level Cleared!", UISystem.Element("GameOverHeader").TextValue);
			Assert.True(Shown("Win"));
			Assert.True(UISystem.Element("Lose").IsHidden);
			Assert.Equal("~ 200 Bonus!", UISystem.Element("CompletionBonus").TextValue);
			// The profile's 500 coins plus the 200 bonus give 700.
			Assert.Equal("~700", UISystem.Element("TotalCoins").TextValue);
			CoinsTally tally = (CoinsTally)UISystem.Element("CoinsTally");
			Assert.True(Shown("CoinsTally"));
			Assert.Equal("~700", tally.TextValue);
			TestHost.Near(new Vector3(0, 1, 0), tally.transform.position);
			Assert.True(GameDatabase.Instance.GetValue<bool>("Level02_Cleared"));
			float best = GameDatabase.Instance.GetValue<float>("Level02_BestTime");
			// The best time stays between 0.1 and 0.4 seconds for a finish called 0.8 seconds
			// after loading.
			Assert.InRange(best, 0.1f, 0.4f);

			// A second, slower clear keeps the best time and earns the single bonus
			Program.Tap("Restart");
			Step(3f);
			RacingLevel.Instance.TestRaceFinished();
			Step(2.1f);
			Assert.Equal("~ 100 Bonus!", UISystem.Element("CompletionBonus").TextValue);
			// The slower second run leaves the saved best time untouched.
			Assert.Equal(best, GameDatabase.Instance.GetValue<float>("Level02_BestTime"));

			Program.Tap("Garage");
			// The Garage button saves the garage route and loads the menu scene, which opens on
			// the garage.
			Assert.Equal("GarageMenu", Menu.Saved<string>(RouteController.databaseKey));
			Assert.Equal("Menu", Application.loadedLevelName);
			Assert.True(Shown("GarageMenu"));
			AssertNoErrors();
		}

		[Fact]
		public void FromTheMenuARaceClearsItsLevelWithItsBestTime()
		{
			Menu.Start();
			Program.Tap("Play");
			Program.Tap("TierSelector");
			Assert.True(Shown("RacingLevelMenu"));
			Program.Tap("ItemPrice");
			Step(1.5f);
			Assert.Equal(Scenes.RaceSceneName, Application.loadedLevelName);
			Program.Tap("Pause");
			Program.Tap("TestFinished");
			Step(2.1f);
			Program.Tap("Quit");
			Step(0.1f);

			Assert.Equal("Menu", Application.loadedLevelName);
			Assert.True(Shown("RacingLevelMenu"));
			float best = GameDatabase.Instance.GetValue<float>("Level01_BestTime");
			Assert.True(best > 0);
			RacingLevelMenu menu = Host.Find<RacingLevelMenu>("RacingLevelMenu");
			// Back in the menu, the level's price slot shows the saved best time in the shared
			// time format.
			Assert.Equal(UITimeDisplay.GetFormattedTime(best), menu.currentLevelMenu.transform.FindChild("ItemPrice").GetComponent<UIButton>().TextValue);
			AssertNoErrors();
		}
	}
}
