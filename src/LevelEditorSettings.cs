/*
 * Holds the level editor settings as a lazily created singleton backed by a JSON file. The first
 * read of Instance loads the file; if reading or parsing throws, or yields null, a default
 * instance is built and written out at once. OnChanged saves the current values, and LoadData
 * swaps the instance in memory without writing it.
 */
using UnityEngine;
using System.Collections.Generic;

using GarviRio;

public class LevelEditorSettings
{
	private static LevelEditorSettings instance = null;
	
	/// <summary>
	/// Appended to Application.dataPath, so the file sits in a ProjectSettings folder beside the
	/// data folder rather than inside it.
	/// </summary>
	private const string path = "/../ProjectSettings/LevelEditorSettings.json";
	
	// Loaded Level Editor Settings
	public string loadedFileName;

	// Saved level file settings
	public string levelName = "New Level";
	public int levelCost = 0;
	public string levelDescription = "";
	public int levelSort = 0;
	public int levelTier = 0;
	
	public string environmentName = "Mountains";
	
	public int trackLengthInMetres = 3000;
	public int nodeSpacing = 15;

	public bool autoGenerate = false;
	public bool autoGenerateMesh = false;
	
	public float timeBetweenCheckpoints = 30;

	public List<LevelModifier> modifiers = new List<LevelModifier>();
	
	
	public LevelEditorSettings()
	{
		ResetEditorToDefaults();
	}
	
	public static LevelEditorSettings Instance
	{
		get
		{
			if (instance == null)
			{
				instance = LoadSettingsFromFile();
				
				if (instance == null)
				{
					instance = new LevelEditorSettings();
					SaveSettingsToFile(instance);
				}
			}
			
			return instance;
		}
	}
	
	public static void LoadData(LevelEditorSettings settings)
	{
		instance = settings;
	}

	
	/// <summary>
	/// Only the fields assigned here are reset; loadedFileName, the auto-generate flags and
	/// timeBetweenCheckpoints keep whatever values they already have.
	/// </summary>
	public void ResetEditorToDefaults()
	{
		levelName = "New Level";
		levelCost = 0;
		levelDescription = "";
		levelSort = 0;
		levelTier = 0;
		
		environmentName = "Mountains";
		
		trackLengthInMetres = 3000;
		nodeSpacing = 15;
		
		// A new list replaces the old one, so any other reference to the previous list keeps the
		// old modifiers.
		modifiers = new List<LevelModifier>();
	}
	
	public void OnChanged()
	{
		SaveSettingsToFile(this);
	}

	private static void SaveSettingsToFile(LevelEditorSettings editorSettings)
	{
		string output = Serializer.Serialize(editorSettings);

		FileIO.WriteAllText(Application.dataPath + path, output);
	}
	
	
	private static LevelEditorSettings LoadSettingsFromFile()
	{
		try
		{
			string contents = FileIO.ReadAllText(Application.dataPath + path);
			
			return Serializer.Deserialize<LevelEditorSettings>(contents);
		}
		catch
		{
			return null;
		}
	}
}
