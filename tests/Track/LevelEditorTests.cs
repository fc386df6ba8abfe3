/*
 * Builds a minimal race scene by hand and drives the spline landscape editor directly. Buttons
 * receive their pressed message, and touches are set for the next frame. It covers creating a
 * level from an environment choice, selecting and dragging nodes and tangent handles, and the
 * file, play and quit buttons. It also checks the editor camera's pinch zoom and pan limits.
 * Positions come from the camera setup: an orthographic size of 10 over a 720 px high screen gives
 * 36 px per unit, with the centre at (640, 360).
 */
using System.Linq;
using GarviRio;
using GarviRio.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests.Track
{
	public class LevelEditorTests
	{
		/// <summary>
		/// Creates a named object holding a new T, parents it and returns that component.
		/// </summary>
		static T Add<T>(string name, Transform parent) where T : Component
		{
			var go = new GameObject(name, typeof(T));
			go.transform.parent = parent;
			return go.GetComponent<T>();
		}

		// The race scene's parts the editor uses: a camera (36 px per unit at the centre), a Level, the
		// UI with the editor, its menus and buttons. The editor comes last, as its Awake looks them up.
		static SplineLandscapeEditor Scene()
		{
			TestHost.Reset();
			Host.RegisterScene("Menu", () => { });
			var camera = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
			camera.orthographicSize = 10;
			camera.transform.position = new Vector3(0, 0, -10);
			new GameObject("Sound", typeof(SoundManager));
			new GameObject("Level", typeof(Level));
			Transform ui = new GameObject("UI", typeof(UISystem)).transform;
			Add<UIElement>("InGameHUD", ui);
			Add<UIElement>("GameOver", ui);
			Transform editor = new GameObject("LandscapeEditor").transform;
			editor.parent = ui;
			Add<UIElement>("FileMenu", editor);
			Transform create = Add<UIElement>("CreateLevel", editor).transform;
			foreach (string env in new[] { "Desert", "Mountains" }) Add<UIButton>(env, create).onPressedMessage = "EnvironmentSelected";
			Add<UIButton>("Accept", create).onPressedMessage = "Accept";
			Add<UIButton>("Cancel", create).onPressedMessage = "Cancel";
			Transform nodeUI = Add<UIElement>("SplineEditorUI", editor).transform;
			foreach (string button in new[] { "Next", "Previous", "Play", "Quit", "FileButton", "GenerateItems" }) Add<UIButton>(button, nodeUI);
			var landscapeEditor = editor.gameObject.AddComponent<SplineLandscapeEditor>();
			landscapeEditor.LevelGenerator = new LevelGenerator();
			landscapeEditor.targetLandscape = new SplineLandscape();
			// One step lets the new components run their start-up before a test uses them.
			Host.Step(0.1f);
			return landscapeEditor;
		}

		/// <summary>
		/// Sends the pressed message straight to the button, so no touch or layout is involved.
		/// </summary>
		static void Press(string name)
		{
			UIButton button = Host.Find<UIButton>(name);
			button.ProcessMessage(button, "OnButtonPressed");
		}

		static bool Shown(string name) { return !UISystem.Instance.GetElement(name).IsHidden; }

		[Fact]
		public void CreateLevelChoosesAnEnvironmentBuildsTheLevelOnAcceptAndCancelQuits()
		{
			SplineLandscapeEditor editor = Scene();
			GameDatabase.Instance.SetValue("NextLevelName", "New Track");
			// The new level's settings are loaded before the create menu builds a track from them.
			LevelEditorSettings.LoadData(new LevelEditorSettings { trackLengthInMetres = 150 });
			Assert.False(editor.enabled);
			Assert.False(Shown("CreateLevel"));

			editor.StartCreateLevel();
			Host.Step(4, 0.1f);
			Assert.True(editor.enabled);
			Assert.True(Shown("CreateLevel"));

			// an environment without data fails: the menu stays up for another choice
			Press("Desert");
			Press("Accept");
			Host.Step(0.1f);
			Assert.Empty(editor.targetLandscape.nodes);
			Assert.True(Shown("CreateLevel"));

			Press("Mountains");
			Press("Accept");
			Host.Step(2, 0.1f);
			// With a 150 m track length, Mountains yields 11 nodes. Accepting also closes the menu
			// and disables the editor.
			Assert.Equal(11, editor.targetLandscape.nodes.Count);
			Assert.Equal("Mountains", editor.targetLandscape.environmentName);
			Assert.False(editor.enabled);
			Assert.False(Shown("CreateLevel"));

			editor.StartCreateLevel();
			Host.Step(4, 0.1f);
			Press("Cancel");
			Host.Step(0.1f);
			Assert.Equal("Menu", Application.loadedLevelName);
		}

		[Fact]
		public void NodeEditingSelectsDragsAndRunsTheButtons()
		{
			SplineLandscapeEditor editor = Scene();
			// Four nodes lie 20 units apart on the x axis, with node 0 at the origin.
			for (int i = 0; i < 4; i++) editor.targetLandscape.nodes.Add(new SplineLandscape.Node(new Vector2(i * 20, 0)));
			editor.targetLandscape.LoadEnvironment("Mountains");
			// the level leaves play for editing (its HUD hides) and the editor starts
			Host.Step(6, 0.1f);
			Level.Instance.StartEditing();
			editor.StartNodeEditing();
			Host.Step(0.1f);
			Assert.False(Shown("InGameHUD"));
			Assert.NotNull(Camera.main.GetComponent<LevelEditorCamera>());

			Press("Next");
			Press("Next");
			Press("Previous");
			Assert.Equal(1, editor.currentlySelectedNode);
			Press("Previous");
			Press("Previous");
			// Previous from node 1 reaches 0 and then stays at 0 instead of wrapping.
			Assert.Equal(0, editor.currentlySelectedNode);

			// node 0 sits at the screen centre: grab it, then hold the finger 36 px higher
			Host.SetTouches(TestHost.Touch(0, 640, 360, TouchPhase.Began));
			Host.Step(0.1f);
			Host.SetTouches(TestHost.Touch(0, 640, 396, TouchPhase.Stationary));
			Host.Step(0.1f);
			// 36 px up is one unit at this zoom, so node 0 moves to (0, 1).
			Assert.Equal(new Vector2(0, 1), editor.targetLandscape.nodes[0].pos);
			Host.Step(0.1f);
			// its out-tangent handle is 3 units right: drag it 1 unit up
			Host.SetTouches(TestHost.Touch(0, 748, 396, TouchPhase.Began));
			Host.Step(0.1f);
			Host.SetTouches(TestHost.Touch(0, 748, 432, TouchPhase.Stationary));
			Host.Step(0.1f);
			// The handle at world (3, 1), 108 px right of the node, is dragged 36 px up to (3, 2).
			// Less the node at (0, 1), that gives a tangent of (3, 1), and the node stays put.
			TestHost.Near(new Vector2(3, 1), editor.targetLandscape.nodes[0].outTangent);
			TestHost.Near(new Vector2(0, 1), editor.targetLandscape.nodes[0].pos);

			Press("FileButton");
			Assert.True(Shown("FileMenu"));
			Press("GenerateItems");
			// GenerateItems leaves a single landscape segment in the scene.
			Assert.Single(Object.FindObjectsOfType(typeof(SplineLandscapeSegment)));

			Press("Play");
			Host.Step(0.1f);
			Assert.False(editor.enabled);
			Assert.Null(Camera.main.GetComponent<LevelEditorCamera>());
			Assert.True(Shown("InGameHUD"));

			editor.StartNodeEditing();
			Press("Quit");
			Host.Step(0.1f);
			Assert.Equal("Menu", Application.loadedLevelName);
		}

		[Fact]
		public void EditorCameraPinchZoomsAndPansWithinBounds()
		{
			TestHost.Reset();
			// A null landscape and camera are rejected with an ApplicationException.
			Assert.Throws<System.ApplicationException>(() => new LevelEditor(null, null));
			var camera = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
			camera.orthographicSize = 20;
			camera.transform.position = new Vector3(100, 0, -10);
			new LevelEditor(new SplineLandscape(), camera);
			var editor = new LevelEditor(new SplineLandscape(), camera);
			// A second editor on the same camera does not add another camera component.
			Assert.Single(Object.FindObjectsOfType(typeof(LevelEditorCamera)));

			Host.Step(0.1f);
			Host.SetTouches(TestHost.Touch(0, 600, 360, TouchPhase.Stationary), TestHost.Touch(1, 680, 360, TouchPhase.Stationary));
			Host.Step(0.1f);
			// The two touches move from 80 px to 160 px apart. At 20 size that is 80 × 40 / 720 ≈
			// 4.44 units, leaving about 15.56.
			Host.SetTouches(TestHost.Touch(0, 560, 360, TouchPhase.Moved), TestHost.Touch(1, 720, 360, TouchPhase.Moved));
			Host.Step(0.1f);
			// 80 px wider at 40 units per 720 px
			Assert.Equal(20 - 80 * 40 / 720f, camera.orthographicSize, 3);
			Host.SetTouches(TestHost.Touch(0, 0, 360, TouchPhase.Moved), TestHost.Touch(1, 1280, 360, TouchPhase.Moved));
			Host.Step(0.1f);
			// Spreading the fingers across the whole screen would shrink the size below 5, so it
			// stops at 5.
			Assert.Equal(5, camera.orthographicSize);

			Host.Step(0.1f);
			Host.SetTouches(TestHost.Touch(0, 640, 360, TouchPhase.Moved, 72, 0));
			Host.Step(0.1f);
			// At size 5 there are 72 px per unit, so a 72 px drag to the right moves the camera
			// one unit left, from 100 to 99.
			TestHost.Near(new Vector3(99, 0, -10), camera.transform.position);
			Host.SetTouches(TestHost.Touch(0, 640, 360, TouchPhase.Moved, 72000, -72000));
			Host.Step(0.1f);
			// A huge drag is held at the pan limits, x at 0 and y at 100.
			TestHost.Near(new Vector3(0, 100, -10), camera.transform.position);

			editor.Destroy();
			// Destroy removes the camera component the editor added.
			Assert.Null(camera.GetComponent<LevelEditorCamera>());
		}
	}
}
