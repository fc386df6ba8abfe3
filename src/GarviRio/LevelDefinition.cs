/*
 * Holds a level's name, description, ordering, tier, cost and a payload of type T, and moves it to
 * and from JSON through Serializer and FileIO. Every load and save catches any exception, logs it
 * and returns null or false, so callers must check the result.
 */
using UnityEngine;
using System;

namespace GarviRio
{
	public class LevelDefinition<T>
	{
		public string name;
		public string description;
		public int sort = 0;
		public int tier = 0;
		public int cost = 0;
		public T level;

		public static LevelDefinition<T> LoadFromFile(string fileName)
		{
			// Reads from Resources/Levels under Application.dataPath, the same folder SaveToFile
			// writes to.
			string path = Application.dataPath + "/Resources/Levels/" + fileName;
			return LoadFromPath(path);
		}

		public static LevelDefinition<T> LoadFromDeviceFile(string fileName)
		{
			// Uses persistentDataPath, a separate writable per-device location.
			string path = Application.persistentDataPath + "/Levels/" + fileName;
			return LoadFromPath(path);
		}

		public static LevelDefinition<T> LoadFromPath(string path)
		{
			try
			{
				Debug.Log("Loading Level from file " + path);
				
				string jsonString = FileIO.ReadAllText(path);
				LevelDefinition<T> levelDefinition = Serializer.Deserialize<LevelDefinition<T>>(jsonString);

				return levelDefinition;
			}
			catch(Exception e)
			{
				Debug.Log(e);
				return null;
			}
		}
		
		public static LevelDefinition<T> LoadFromResource(string resourceName)
		{
			try
			{
				string resName = "Levels/" + resourceName;

				Debug.Log("Loading Level from resource " + resourceName);
				
				// A missing resource makes Resources.Load return null, so reading its text throws
				// and the catch returns null.
				var jsonAsset = Resources.Load(resName) as TextAsset;
				LevelDefinition<T> levelDefinition = Serializer.Deserialize<LevelDefinition<T>>(jsonAsset.text);
				return levelDefinition;
			}
			catch(Exception e)
			{
				Debug.Log(e);
				return null;
			}
		}
		
		public static bool SaveToFile(string fileName, LevelDefinition<T> levelDefinition)
		{
			try
			{
				string path = Application.dataPath + "/Resources/Levels/" + fileName;
				Debug.Log("Saving Level to file using JSON " + path);
				var jsonString = Serializer.Serialize<LevelDefinition<T>>(levelDefinition);
				FileIO.WriteAllText(path, jsonString);
				return true;
			}
			catch(Exception e)
			{
				Debug.LogError(e);
				return false;
			}		
		}
	}
}
