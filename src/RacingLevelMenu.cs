/*
 * Drives the level picker. A list selector browses the levels of one tier at a time, and the
 * selected level is rebuilt as a button plus a price label that shows whether it is locked,
 * affordable, purchased or cleared. Level headers are loaded once into a static list shared by
 * every instance, and the splash screen preloads it. The selector's OnNewItemGenerated event sets
 * currentlySelectedLevelDef, which ProcessMessage and CreateCurrentItem both read. Per-tier list
 * positions are kept in the game database so the menu reopens where it was left.
 */
using GarviRio;
using GarviRio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RacingLevelMenu : UIController
{
	public CameraWarpPoint cameraWarpPoint;
	/// <summary>
	/// Played after a successful purchase; a null or empty name skips the sound.
	/// </summary>
	public string onPurchaseSound = "cashTill";
	public UIElement totalCoins, currentLevelMenu, tierNameElement;
	public UIListSelector levelSelector;

	/// <summary>
	/// The scene loaded after the fade-out; the chosen level itself is passed through the
	/// NextLevelName database key.
	/// </summary>
	private string levelSceneName = "LevelLoading";

	/// <summary>
	/// These press messages are assigned to the generated level button and the price button in
	/// CreateCurrentItem, and ProcessMessage matches them again.
	/// </summary>
	private const string levelSelectedMessage = "itemSelected";
	private const string requestLevelPurchaseMessage = "requestItemPurchase";
	private const string insufficientFundsMessage = "insufficientFunds";

	private const string lastShownLevelIndexKey = "RacingLevelMenu_LastShownLevel";
	private const string lastShownTierSelectionKey = "RacingLevelMenu_LastShownTier";

	private const string levelHeadersFileName = "LevelHeaders";

	private UIElement currentLevelButton;
	private UIButton currentLevelPriceElement;
	/// <summary>
	/// Both arrays are indexed by tier number: tierIconNames picks the button frame, and tierNames
	/// the header text.
	/// </summary>
	private string[] tierIconNames = { "Forest", "Snow", "Desert", "City", "Forest" };
	private string[] tierNames = { "Forest", "Snow", "Desert", "City", " Forest Extreme" };
	/// <summary>
	/// Holds the last list position for each tier; OnShow resizes a stored copy whose length
	/// differs from tierNames.Length.
	/// </summary>
	private int[] lastShownLevelIndex = new int[5];

	private int selectedTier = 0;

	public static List<LevelDefinition<string>> LevelDefs
	{
		get { return RacingLevelMenu.levelDefs; }
	}

	/// <summary>
	/// Set only by the selector event, so it stays null until the selector has generated its first
	/// item.
	/// </summary>
	private LevelDefinition<string> currentlySelectedLevelDef;

	#region Static

	/// <summary>
	/// Shared by all instances for the lifetime of the process; null means the headers have not
	/// been loaded yet.
	/// </summary>
	private static List<LevelDefinition<string>> levelDefs = null;

	/// <summary>
	/// Builds the level list only once per run. In the editor it parses every level asset and sorts
	/// by tier and then sort; on device it reads the prebuilt LevelHeaders resource (no levels if it
	/// is missing or broken). Levels with a negative sort are then dropped, so sort must be 0 or
	/// more for a level to appear.
	/// </summary>
	public static void LoadLevelDefs()
	{
		if (levelDefs == null)
		{
			if (Application.isEditor)
			{
				levelDefs = new List<LevelDefinition<string>>();

				UnityEngine.Object[] defFiles = Resources.LoadAll("Levels", typeof(TextAsset));

				foreach (UnityEngine.Object defFile in defFiles)
				{
					Debug.Log("Loading level header info: \"" + defFile.name + "\"");

					LevelDefinition<string> lDef = LoadLevelHeader(defFile as TextAsset, defFile.name);

					if (lDef != null)
						levelDefs.Add(lDef);
				}
				
				// Example: headers with (tier 1, sort 0), (tier 0, sort 3) and (tier 0, sort 1)
				// come out in the order tier 0 sort 1, tier 0 sort 3, tier 1 sort 0.
				levelDefs = levelDefs.OrderBy(l => l.tier).ThenBy(l => l.sort).ToList();
				
				// Writes the sorted headers into the project's Resources folder so a build can
				// read them without parsing every level asset.
				SaveLevelHeadersToFile(levelHeadersFileName, levelDefs);
			}
			else
			{
				levelDefs = LoadLevelHeadersFromResource(levelHeadersFileName) ?? new List<LevelDefinition<string>>();
			}

			// get out anything that doesn't belong in the resulting list
			//	less than 0 indicates a level is banned, not visible, etc...
			levelDefs = levelDefs.Where(ld => ld.sort >= 0).ToList();
		}
	}

	/// <summary>
	/// Keeps only the header fields and stores the asset name as the level id. Returns null on a
	/// parse failure, and that level is left out of the list.
	/// </summary>
	protected static LevelDefinition<string> LoadLevelHeader(TextAsset textAsset, string levelName)
	{
		try
		{
			// The whole level is deserialized, but only its header fields are copied below.
			LevelDefinition<SplineLandscape> levelSpec = Serializer.Deserialize<LevelDefinition<SplineLandscape>>(textAsset.text);

			LevelDefinition<string> info = new LevelDefinition<string>()
			{
				cost = levelSpec.cost,
				description = levelSpec.description,
				level = levelName,
				name = levelSpec.name,
				sort = levelSpec.sort,
				tier = levelSpec.tier
			};

			return info;
		}
		catch (Exception exc)
		{
			Debug.Log(exc);
			return null;
		}
	}

	public static bool SaveLevelHeadersToFile(string fileName, List<LevelDefinition<string>> levelHeaders)
	{
		try
		{
			// In the editor Application.dataPath is the Assets folder, so LoadLevelDefs writes to
			// Assets/Resources/LevelHeaders.txt.
			string resourceFileName = Application.dataPath + @"/Resources/" + fileName + ".txt";

			Debug.Log("Saving Level Header " + resourceFileName);

			string out_data = Serializer.Serialize<List<LevelDefinition<string>>>(levelHeaders);
			FileIO.WriteAllText(resourceFileName, out_data);

			return true;
		}
		catch (Exception exc)
		{
			Debug.LogError(exc);
			return false;
		}
	}

	public static List<LevelDefinition<string>> LoadLevelHeadersFromResource(string resourceName)
	{
		try
		{
			string resourceFileName = resourceName;

			Debug.Log("Loading Level Headers from resource " + resourceName);

			// Resources.Load takes the name without its extension. A missing asset makes the cast
			// null, reading its text then throws, and the catch returns null.
			TextAsset textAsset = Resources.Load(resourceFileName) as TextAsset;

			List<LevelDefinition<string>> out_data = Serializer.Deserialize<List<LevelDefinition<string>>>(textAsset.text);

			return out_data;
		}
		catch (Exception exc)
		{
			Debug.Log(exc);
			return null;
		}
	}

	#endregion Static

	#region Implementation

	public override void ProcessMessage(UIElement sender, string message)
	{
		GameDatabase gdb = GameDatabase.Instance;

		// Only exact UIButton senders are handled here; any other sender, and any unmatched press
		// message, falls through to the base controller.
		if (sender.GetType() == typeof(UIButton))
		{
			UIButton button = (UIButton)sender;
			string buttonMessage = button.onPressedMessage;
			string gameDatabaseValue = button.gameDatabaseValue;
			string gameDatabaseKey = button.gameDatabaseKey;
		
			// Every case below acts on the level the selector produced most recently.
			LevelDefinition<string> lvlInfo = currentlySelectedLevelDef;

			switch (buttonMessage)
			{
				case RacingLevelMenu.levelSelectedMessage:
					GameDatabase.Instance.SetValue("NextLevelName", lvlInfo.level);
					
					// The handler loads the loading scene once the fade has finished.
					FadeToBlack.Instance.OnOut += OnFadedOutGoToLevel;
					FadeToBlack.Instance.FadeOut();
					return;
				case RacingLevelMenu.requestLevelPurchaseMessage:
					MainMenuController.ShowConfirmDialog("Would you like to purchase this level?", lvlInfo.cost);
					return;
				case "OK":
					MainMenuController.HideConfirmDialog();

					// The flag is stored as true, and CreateCurrentItem treats any existing key of
					// this name as purchased.
					gdb.SetValue(lvlInfo.level + "_Purchased", true);

					// Coins are deducted before the label and the rebuilt button read the total.
					// The save comes last so the purchase flag and the new balance are stored
					// together.
					CoinsManager.SubtractCoins(lvlInfo.cost);

					if (!string.IsNullOrEmpty(onPurchaseSound))
					{
						SoundManager.Instance.PlaySound(onPurchaseSound);
					}

					UpdateTotalCoins();
					CreateCurrentItem();

					GameDatabase.Instance.Save();
					return;
				case RacingLevelMenu.insufficientFundsMessage:
					MainMenuController.ShowInsufficientFundsDialog();
					return;
				case "Cancel":
					MainMenuController.HideConfirmDialog();
					MainMenuController.HideInsufficientFundsDialog();
					return;
			}
		}

		base.ProcessMessage(sender, message);
	}

	private void OnFadedOutGoToLevel(object sender, EventArgs e)
	{
		// Saves before the scene change so that NextLevelName and the last-shown positions are
		// kept.
		GameDatabase.Instance.Save();

		SoundManager.Instance.StopMusic();

		Application.LoadLevel(levelSceneName);
	}

	public override void UpdateUI(float deltaTime)
	{
		base.UpdateUI(deltaTime);
	}

	protected override void OnShow()
	{
		// While this menu is shown, it receives dialog messages such as OK and Cancel; OnHide
		// clears this again.
		UISystem.Instance.ModalListner = this;

		Camera.main.GetComponent<CameraWarpController>().WarpToPoint(cameraWarpPoint);

		// initialize last-shown variables
		if (!GameDatabase.Instance.TryGetValue<int>(lastShownTierSelectionKey, out selectedTier))
		{
			selectedTier = 0;
		}
		if (!GameDatabase.Instance.TryGetValue<int[]>(lastShownLevelIndexKey, out lastShownLevelIndex))
		{
			lastShownLevelIndex = new int[5];
		}
		else if (lastShownLevelIndex.Length != tierNames.Length)
		{
			// Array.Resize keeps the existing entries and either pads with zeros or drops entries
			// beyond the tier count.
			Array.Resize<int>(ref lastShownLevelIndex, tierNames.Length);
		}

		LoadLevelDefs();

		// Subscribed before CreateCurrentTier builds the list, so any item generated during that
		// build reaches the handler.
		levelSelector.OnNewItemGenerated += levelSelector_OnNewItemGenerated;

		CreateCurrentTier();

		UpdateTotalCoins();

		base.OnShow();
	}

	private void levelSelector_OnNewItemGenerated(object listItem, UIListSelector.ListSelectorEventArgs e)
	{
		// save the last shown item index for this tier
		lastShownLevelIndex[selectedTier] = e.listItemIndex;
		// The whole position array is written on every selection and is stored on disk by the next
		// GameDatabase Save.
		GameDatabase.Instance.SetValue(lastShownLevelIndexKey, lastShownLevelIndex);

		currentlySelectedLevelDef = e.listItem as LevelDefinition<string>;

		CreateCurrentItem();
	}

	protected override void OnHide()
	{
		UISystem.Instance.ModalListner = null;

		if (currentLevelButton != null)
		{
			DestroyImmediate(currentLevelButton.gameObject);
		}

		levelSelector.OnNewItemGenerated -= levelSelector_OnNewItemGenerated;

		base.OnHide();
	}

	private void UpdateTotalCoins()
	{
		totalCoins.TextValue = "~" + CoinsManager.GetTotalCoins();
	}

	private void CreateCurrentTier()
	{
		// Example: with selectedTier 2, only levels whose tier is 2 are listed, starting at the
		// position saved for tier 2.
		List<LevelDefinition<string>> tierLevels = levelDefs.Where(l => l.tier == selectedTier).ToList();

		levelSelector.CreateItemList(tierLevels.Select(l => (object)l).ToList(), lastShownLevelIndex[selectedTier]);
		
		if (tierNameElement != null)
		{
			tierNameElement.TextValue = tierNames[selectedTier];
		}

		GameDatabase.Instance.SetValue(lastShownTierSelectionKey, selectedTier);
	}

	private void CreateCurrentItem()
	{
		// Rebuilding replaces the previously generated button together with its child name label.
		if (currentLevelButton != null)
		{
			DestroyImmediate(currentLevelButton.gameObject);
		}

		LevelDefinition<string> lvlInfo = currentlySelectedLevelDef;
		int tier = lvlInfo.tier;

		// build level button
		Transform levelItemTemplateTransform = UISystem.Instance.GetElement("LevelItemTemplate").transform;

		// The template is hidden so that only the copy made from it is visible.
		levelItemTemplateTransform.GetComponent<UIElement>().RequestHide();
		GameObject levelItemGameObject = Instantiate(levelItemTemplateTransform.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
		UIButton level = levelItemGameObject.GetComponent<UIButton>();



		levelItemGameObject.transform.parent = currentLevelMenu.transform;
		levelItemGameObject.name = lvlInfo.name;

		levelItemGameObject.transform.localPosition = new Vector3(0, 0, -0.1f);

		// A tier beyond the icon array keeps the template's frame.
		if (tier < tierIconNames.Length)
		{
			level.frameName = tierIconNames[tier];
			level.frameNamePressed = tierIconNames[tier];
			level.maintainFrameAspect = true;
		}

		// This is provisional; the ownership and price checks below set the final message.
		level.onPressedMessage = levelSelectedMessage;
		level.InitUI();
		level.Show();
		
		Transform levelNameTemplateTransform = UISystem.Instance.GetElement("LevelNameTemplate").transform;

		levelNameTemplateTransform.GetComponent<UIElement>().RequestHide();
		GameObject levelNameGameObject = Instantiate(levelNameTemplateTransform.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
		UIElement levelNameElement = levelNameGameObject.GetComponent<UIElement>();

		levelNameGameObject.transform.parent = level.transform;
		levelNameGameObject.name = lvlInfo.name;

		levelNameGameObject.transform.localPosition = new Vector3(0, 3, -0.3f);
		levelNameElement.TextValue = lvlInfo.name;
		levelNameElement.InitUI();
		levelNameElement.Show();
		
		// build price button
		currentLevelPriceElement = currentLevelMenu.transform.FindChild("ItemPrice").GetComponent<UIButton>();
		int totalCoins = 0;
		try
		{
			// If reading the coins fails, totalCoins stays 0, and any level with a price then
			// counts as unaffordable.
			totalCoins = CoinsManager.GetTotalCoins();
		}
		catch (Exception exc)
		{
			Debug.LogException(exc);
		}

		bool purchased;
		// A level counts as owned when it costs 0 or when its _Purchased key exists at all; the
		// stored bool value itself is not checked.
		if (lvlInfo.cost == 0 || GameDatabase.Instance.TryGetValue<bool>(lvlInfo.level + "_Purchased", out purchased))
		{
			bool cleared;
			string clearedKey = lvlInfo.level + "_Cleared";
			string bestTimeKey = lvlInfo.level + "_BestTime";

			if (!GameDatabase.Instance.TryGetValue<bool>(clearedKey, out cleared))
			{
				cleared = false;
			}

			purchased = true;

			// An owned level shows its best time if one is stored, "Completed!" if it was cleared
			// without a stored time, and an empty label otherwise.
			if (cleared)
			{
				float bestTime;

				if (!GameDatabase.Instance.TryGetValue<float>(bestTimeKey, out bestTime))
				{
					currentLevelPriceElement.TextValue = "Completed!";
				}
				else
				{
					currentLevelPriceElement.TextValue = UITimeDisplay.GetFormattedTime(bestTime);
				}
			}
			else
			{
				currentLevelPriceElement.TextValue = "";
			}

			level.onPressedMessage = levelSelectedMessage;
			currentLevelPriceElement.onPressedMessage = levelSelectedMessage;
		}
		else
		{
			purchased = false;

			currentLevelPriceElement.TextValue = "~ " + lvlInfo.cost;

			// Example: a level costing 500 asks for purchase confirmation when the player has 500
			// coins, and shows the insufficient-funds dialog at 499.
			if (totalCoins >= lvlInfo.cost)
			{
				level.onPressedMessage = requestLevelPurchaseMessage;
				currentLevelPriceElement.onPressedMessage = requestLevelPurchaseMessage;
			}
			else
			{
				level.onPressedMessage = insufficientFundsMessage;
				currentLevelPriceElement.onPressedMessage = insufficientFundsMessage;
			}
		}

		// Locked levels get a dark grey tint, and owned levels the plain white frame.
		GenerateLevelPreview(level, purchased);

		currentLevelButton = level;

		RefreshChildElements();
	}

	private void GenerateLevelPreview(UIButton button, bool purchased)
	{
		if (!purchased)
		{
			button.SetFrameTint(new Color(0.15f, 0.15f, 0.15f));
		}
		else
		{
			button.SetFrameTint(Color.white);
		}
	}

	#endregion Implementation
}
