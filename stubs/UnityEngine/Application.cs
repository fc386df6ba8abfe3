// Stand-in for Unity's Time, Application, Screen and Debug, answered from the Host's state.
using System;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		/// <summary>
		/// Unsmoothed in this stub: it equals the last deltaTime, unlike Unity, which smooths it
		/// over frames.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime { get; } = 0.02f;
		public static float time { get; private set; }
		public static int frameCount { get; private set; }

		internal static void BeginFrame(float dt)
		{
			deltaTime = dt;
			time += dt;
			frameCount++;
		}

		internal static void Reset()
		{
			deltaTime = 0;
			time = 0;
			frameCount = 0;
		}
	}

	public static class Application
	{
		public static string dataPath { get { return Host.DataPath; } }
		// Unity's persistent data folder always exists.
		public static string persistentDataPath
		{
			get
			{
				System.IO.Directory.CreateDirectory(Host.PersistentDataPath);
				return Host.PersistentDataPath;
			}
		}
		public static bool isEditor { get { return Host.IsEditor; } }
		public static int loadedLevel { get { return Host.loadedLevel; } }
		public static string loadedLevelName { get { return Host.loadedLevelName; } }

		public static void LoadLevel(int index) { Host.RequestLoad(index); }
		public static void LoadLevel(string name) { Host.RequestLoad(name); }

		public static void Quit() { Host.QuitRequested = true; }

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
			Host.OpenedUrls.Add(url);
		}
	}

	public static class Screen
	{
		public static int width { get { return Host.screenWidth; } }
		public static int height { get { return Host.screenHeight; } }
	}

	public static class Debug
	{
		static void Write(string line, object console = null)
		{
			Console.WriteLine(console ?? line);
			Host.Log.Add(line);
		}

		public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
		/// <summary>
		/// Warnings and errors are logged exactly like Log here, with no severity kept, unlike
		/// Unity.
		/// </summary>
		public static void LogWarning(object message) { Write(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { Write(message == null ? "Null" : message.ToString()); }
		public static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message, exception); }
	}
}
