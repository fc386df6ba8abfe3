using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

// Shared by all tests; keep it tiny.
//   TestHost.Root     the repository folder (the one holding Game.sln), found by walking up from the test
//                     assembly's folder (or, when built outside the tree, from this source file's folder).
//   TestHost.Reset()  Host.Reset(); DataPath = <Root>/Assets (read it, never write there); PersistentDataPath =
//                     a new empty temp folder, which it returns; the game's per-process caches forgotten (profile,
//                     coins, level headers, vehicle parts), as in a new run.
//   TestHost.Near(expected, actual)  asserts two points (Vector2 or Vector3) lie within 0.001 of each other.
//   TestHost.Touch(...)  a touch of the next frame's input.
public static class TestHost
{
	public static readonly string Root = FindRoot(System.AppContext.BaseDirectory) ?? FindRoot(SourceDir());

	public static string Reset()
	{
		Host.Reset();
		Host.DataPath = Path.Combine(Root, "Assets");
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Host.PersistentDataPath = dir;
		Forget(typeof(GarviRio.GameDatabase), "instance", null);
		Forget(typeof(CoinsManager), "totalCoinsCached", -1);
		Forget(typeof(RacingLevelMenu), "levelDefs", null);
		Forget(typeof(VehicleParts), "instance", null);
		return dir;
	}

	public static void Forget(System.Type type, string field, object value)
	{
		type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
	}

	public static void Near(Vector3 expected, Vector3 actual)
	{
		Xunit.Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + " got " + actual);
	}

	public static Touch Touch(int id, float x, float y, TouchPhase phase, float dx = 0, float dy = 0)
	{
		return new Touch { fingerId = id, position = new Vector2(x, y), phase = phase, deltaPosition = new Vector2(dx, dy) };
	}

	static string FindRoot(string start)
	{
		for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			if (File.Exists(Path.Combine(dir.FullName, "Game.sln"))) return dir.FullName;
		return null;
	}

	static string SourceDir([CallerFilePath] string path = "") { return Path.GetDirectoryName(path); }
}
