// The start: does the engine's part (scenes in build order, frames, input) and no more.
// Standard input takes one command a line, standing for a player:
//   tap <ElementName>        touch the shown UI element of that name, spaces allowed (down one frame, up the next);
//                            in the editor (UNITY_IS_EDITOR=1) click it with the mouse instead
// After each command it names the scene when it changes and the screens shown ("[shown: ...]").
//   step <n>                 run n frames of 1/30 s
//   load <scene>             open a scene by name or build index, as the editor does (e.g. the race level after
//                            the main menu's SetNextLevel names a level with no file yet: its editor makes it)
//   quit                     end the run (so does the end of input, or Application.Quit)
// The log (Debug.Log and friends) is written to standard output as it happens.
using System;
using System.Linq;
using UnityEngine;
using GarviRio.UI;

public static class Program
{
	const float FrameTime = 1.0f / 30.0f;

	public static void Main(string[] args)
	{
		Scenes.Register();
		Host.LoadScene(0);

		string line;
		string shown = "";
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
			{
				continue;
			}
			string scene = Application.loadedLevelName;
			try
			{
				switch (words[0])
				{
				case "tap":
					Tap(line.Trim().Substring(4).Trim());
					break;
				case "step":
					Host.Step(int.Parse(words[1]), FrameTime);
					break;
				case "load":
					int index;
					if (int.TryParse(words[1], out index))
					{
						Host.LoadScene(index);
					}
					else
					{
						Host.LoadScene(words[1]);
					}
					break;
				case "quit":
					return;
				default:
					Console.WriteLine("Commands: tap <ElementName>, step <n>, load <scene>, quit");
					break;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("Bad command \"" + line + "\": " + e.Message);
			}
			if (Application.loadedLevelName != scene)
			{
				Console.WriteLine("[scene " + Application.loadedLevel + " \"" + Application.loadedLevelName + "\"]");
			}
			string screens = ShownScreens();
			if (screens != shown)
			{
				shown = screens;
				Console.WriteLine("[shown: " + screens + "]");
			}
		}
	}

	/// <summary>
	/// The screens and dialogs (elements right under the UISystem) now shown.
	/// </summary>
	public static string ShownScreens()
	{
		if (UISystem.Instance == null)
		{
			return "";
		}
		return string.Join(", ", UISystem.Instance.GetComponentsInChildren<UIElement>()
			.Where(e => e.transform.parent == UISystem.Instance.transform && !e.IsHidden).Select(e => e.name).ToArray());
	}

	/// <summary>
	/// Touches the middle of the named element on screen: down for one frame, up the next. The
	/// editor's InputManager reads the mouse, so there it clicks with button 0 instead, held for two
	/// frames: the UI reads the touch that InputManager's updater made in the frame before.
	/// </summary>
	public static void Tap(string elementName)
	{
		UIElement element = UnityEngine.Object.FindObjectsOfType(typeof(UIElement)).Cast<UIElement>()
			.Where(e => e.name == elementName && !e.IsHidden).FirstOrDefault();
		if (element == null)
		{
			Console.WriteLine("No shown UI element \"" + elementName + "\"");
			return;
		}
		Vector3 screen = Camera.main.WorldToScreenPoint(element.transform.position);
		Vector2 position = new Vector2(screen.x, screen.y);
		if (Application.isEditor)
		{
			Host.SetMousePosition(screen);
			Host.SetMouseButton(0, true);
			Host.Step(2, FrameTime);
			Host.SetMouseButton(0, false);
			Host.Step(FrameTime);
			return;
		}
		Host.SetTouches(new Touch { position = position, phase = TouchPhase.Began, tapCount = 1 });
		Host.Step(FrameTime);
		Host.SetTouches(new Touch { position = position, phase = TouchPhase.Ended, tapCount = 1 });
		Host.Step(FrameTime);
	}
}
