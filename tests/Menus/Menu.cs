using System.Reflection;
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
			TestHost.Reset();
			// The coin cache outlives a profile in one process; a new run starts without it.
			typeof(CoinsManager).GetField("totalCoinsCached", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
			AndroidPurchases.RequestedItems.Clear();
			GameDatabase.Instance.Erase();
			for (int i = 0; i < profile.Length; i += 2)
				GameDatabase.Instance.SetValue((string)profile[i], profile[i + 1]);
			GameDatabase.Instance.Save();
			Scenes.Register();
			Host.LoadScene(0);
			Step(30);
			Step(2);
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
