using GarviRio;
using GarviRio.UI;
using UnityEngine;

namespace Game.Tests.Menus
{
	// Starts the game as the example does: a fresh profile holding the given key/value pairs, the splash, then the menu.
	static class Menu
	{
		public const float Frame = 1 / 30f;

		public static void Start(params object[] profile)
		{
			Profile(profile);
			Host.LoadScene(0);
			Step(32);
		}

		// A fresh run: the saved profile holds the given key/value pairs and the example's scenes are registered.
		public static void Profile(params object[] profile)
		{
			TestHost.Reset();
			AndroidPurchases.RequestedItems.Clear();
			for (int i = 0; i < profile.Length; i += 2)
				GameDatabase.Instance.SetValue((string)profile[i], profile[i + 1]);
			GameDatabase.Instance.Save();
			Scenes.Register();
		}

		public static void Step(int frames) { Host.Step(frames, Frame); }

		public static void Tap(string name)
		{
			Program.Tap(name);
			Step(2);
		}

		public static string Shown { get { return Program.ShownScreens(); } }

		// The shown element of that name.
		public static UIElement Element(string name)
		{
			return System.Linq.Enumerable.FirstOrDefault(Object.FindObjectsOfType(typeof(UIElement)), e => e.name == name && !((UIElement)e).IsHidden) as UIElement;
		}

		public static string Text(string name) { return Element(name).TextValue; }

		public static T Saved<T>(string key)
		{
			GameDatabase saved = new GameDatabase();
			saved.Load();
			return saved.GetValue<T>(key);
		}
	}
}
