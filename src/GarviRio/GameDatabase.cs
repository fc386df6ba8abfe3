using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace GarviRio
{
	/// <summary>
	/// The saved player profile: string values by key, converted to the asked type on read.
	/// The instance is created on first access and loads the saved file.
	/// </summary>
	public class GameDatabase
	{
		private static GameDatabase instance;

		public static GameDatabase Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new GameDatabase();
					instance.Load();
				}
				return instance;
			}
		}

		private Dictionary<string, string> values = new Dictionary<string, string>();

		private static string FilePath
		{
			get { return Application.persistentDataPath + "/GameDatabase.txt"; }
		}

		/// <summary>
		/// The stored text, or null for a missing key.
		/// </summary>
		public string GetValue(string key)
		{
			string value;
			values.TryGetValue(key, out value);
			return value;
		}

		/// <summary>
		/// A missing key gives the type's default.
		/// </summary>
		public T GetValue<T>(string key)
		{
			T value;
			TryGetValue<T>(key, out value);
			return value;
		}

		public bool TryGetValue<T>(string key, out T value)
		{
			string text;
			if (!values.TryGetValue(key, out text))
			{
				value = default(T);
				return false;
			}

			if (typeof(T) == typeof(int[]))
			{
				value = (T)(object)Array.ConvertAll(text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries), int.Parse);
			}
			else
			{
				value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
			}
			return true;
		}

		public void SetValue<T>(string key, T value)
		{
			int[] array = value as int[];
			if (array != null)
			{
				values[key] = string.Join(",", Array.ConvertAll(array, i => i.ToString(CultureInfo.InvariantCulture)));
			}
			else
			{
				values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Sets the value only when the key is absent; returns true when it was.
		/// </summary>
		public bool SetValueIfKeyUnique<T>(string key, T value)
		{
			if (values.ContainsKey(key))
			{
				return false;
			}
			SetValue(key, value);
			return true;
		}

		public void Save()
		{
			FileIO.WriteAllText(FilePath, Serializer.Serialize(values));
		}

		/// <summary>
		/// Replaces the values with the saved ones; with no saved file the profile is empty.
		/// </summary>
		public void Load()
		{
			values = new Dictionary<string, string>();
			if (File.Exists(FilePath))
			{
				values = Serializer.Deserialize<Dictionary<string, string>>(FileIO.ReadAllText(FilePath));
			}
		}

		public void Erase()
		{
			values = new Dictionary<string, string>();
			FileIO.Delete(FilePath);
		}
	}
}
