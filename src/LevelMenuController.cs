/*
 * Builds and runs a level-select screen that lays level buttons out in horizontal tiers, scrolls
 * between tiers and unlocks levels for coins. Level headers are read once from text assets under
 * Resources/Levels into the static levelDefs cache, and SetupLevelButtons turns that cache into
 * button columns for each tier. ProcessMessage reacts to presses mostly by setting flags and
 * counters that UpdateUI acts on each frame: requestUpdateLevelButtons restores input once
 * scrolling settles, and requestSetupAll rebuilds the whole screen after a countdown. Purchases go
 * through the shared confirm and insufficient-funds dialogs on MainMenuController, with the
 * pending level held in _itemToPurchase until OK is pressed.
 */
using System;
using System.Linq;
using UnityEngine;

using GarviRio;
using GarviRio.UI;

using System.Collections.Generic;

public class LevelMenuController : UIController
{
	public string levelSceneName = "ChickMagnetLevel";
	
	/// <summary>
	/// Holds the levelDefs key of the level awaiting confirmation; it stays set until a purchase of
	/// that level succeeds.
	/// </summary>
	protected string _itemToPurchase = string.Empty;
	protected string _itemToPurchaseKey = string.Empty;
	public int testItemCost = 1000;
	public bool testForcePurchaseCoinsPopup = false;
	
	public float buttonYStart = 9.0f;
	public float buttonYSpacing = 0.85f;
	public float buttonStatsYOffset = 0.3f;
	
	/// <summary>
	/// Applied as the x offset of the button parent and eased each frame toward selectedTier *
	/// -tierWidth.
	/// </summary>
	public float scrollX = 0; // Current (in world units)
	public float tierWidth = 8.0f; // Moving left is negative
	public int selectedTier = 0;
	
	public UIElement backButton = null;
	public UIElement buyButton = null;
	public UIElement prevTier = null;
	public UIElement nextTier = null;
	public UIElement totalCoins = null;
	public UIElement purchaseMessage = null;
	public UIElement tierMarker = null;
	public UIElement tierTitle = null;
	public UIElement[] tierCrumbs;
	public string[] tierNames;
	
	/// <summary>
	/// requestUpdateLevelButtons makes UpdateUI restore input and the title once scrolling has
	/// nearly stopped; requestSetupAll is a frame countdown, and any positive value triggers
	/// SetupAll when it reaches zero.
	/// </summary>
	private bool requestUpdateLevelButtons = false;
	private int requestSetupAll = 0;
	/// <summary>
	/// One more than the highest tier in levelDefs; set by SetupLevelButtons.
	/// </summary>
	private int numTiers = 0;
	private Transform levelButtonsParent = null;
	
	// View/Control data
	public static Dictionary<string, LevelDefinition<string>> levelDefs = null;

	/// <summary>
	/// Buttons created for each tier, indexed by tier number, so input can be switched for a whole
	/// tier at once.
	/// </summary>
	private List<List<UIElement>> levelButtons;
	
	// Static methods
	public static void LoadLevelDefs()
	{
		// Loads only once per run; later calls keep the cached dictionary. Keys are asset names,
		// and Dictionary.Add throws if two assets share a name.
		if(levelDefs == null)
		{
			levelDefs = new Dictionary<string, LevelDefinition<string>>();
			
			UnityEngine.Object[] levels = Resources.LoadAll("Levels", typeof(TextAsset));
			foreach(UnityEngine.Object level in levels)
			{
				Debug.Log("Loading level header info: \"" + level.name + "\"");
				
				// This is null when parsing fails; such a level is left out.
				LevelDefinition<string> levelDef = LoadLevelHeader(level as TextAsset);
				
				if (levelDef != null)
					levelDefs.Add(level.name, levelDef);
			}
		}
    }
	
	// UIController Methods
	public override void ProcessMessage(UIElement sender, string message)
	{
		if (sender.GetType() == typeof(UIButton))
		{
			UIButton sb = (UIButton)sender;	
			string onPressedMessage = sb.onPressedMessage;
			string gdv = sb.gameDatabaseValue;
			string gdk = sb.gameDatabaseKey;
			
			// Exact matches are tested first; the later branches use Contains, so the first whose
			// text appears anywhere in the message wins, e.g. a message containing both OK and
			// Cancel is handled as OK.
			if (onPressedMessage == "LevelSelected")
			{
				// Stores the chosen level under the button's key, then stops menu music before the
				// scene switch.
				GameDatabase.Instance.SetValue(gdk, gdv);
				
				SoundManager.Instance.StopMusic();
				
				Application.LoadLevel(levelSceneName);
			}
			else if (onPressedMessage == "PurchaseLevel")
			{
				// gdv is the levelDefs key the button was given in SetupLevelButtons.
				int cost = levelDefs[gdv].cost;
				if (CoinsManager.GetTotalCoins() < cost)
				{
					MainMenuController.ShowInsufficientFundsDialog();
				}
				else
				{
					_itemToPurchase = gdv;
					_itemToPurchaseKey = "none";
					MainMenuController.ShowConfirmDialog("Unlock " + levelDefs[gdv].name + "?", cost);
				}

				// Buttons and tier navigation are torn down on both outcomes; they come back only
				// through SetupAll, which OK and Cancel schedule.
				DestroyLevelButtons();
				HideNextPrevTierButtons();
				HideTierButtons();
			}
			else if (onPressedMessage.Contains("OK"))
			{
				// If this is a purchase transaction, flip the flag to allow access from now on
				if (PurchaseItem(_itemToPurchase))
				{
					// Cleared only when the purchase went through; PurchaseItem returns false for
					// a level that was already bought.
					_itemToPurchase = string.Empty;
					_itemToPurchaseKey = string.Empty;
				}
				
				MainMenuController.HideConfirmDialog();
				// SetupAll runs on the tenth UpdateUI call from now, rebuilding buttons with the
				// new coin total and purchase state.
				requestSetupAll = 10;
			}
			else if (onPressedMessage.Contains("Cancel"))
			{
				MainMenuController.HideConfirmDialog();
				MainMenuController.HideInsufficientFundsDialog();
				requestSetupAll = 10;
			}
			else if (onPressedMessage.Contains("Tier0"))
			{
				selectedTier = 0;
				requestUpdateLevelButtons = true;
				// Tier buttons plus back and buy stay disabled until UpdateUI sees the scroll come
				// within one unit of the new tier.
				DisableInputForAllTiers();
			}
			else if (onPressedMessage.Contains("Tier1"))
			{
				selectedTier = 1;
				requestUpdateLevelButtons = true;
				DisableInputForAllTiers();
			}
			else if (onPressedMessage.Contains("Tier2"))
			{
				selectedTier = 2;
				requestUpdateLevelButtons = true;
				DisableInputForAllTiers();
			}
			else if (onPressedMessage.Contains("Tier3"))
			{
				selectedTier = 3;
				requestUpdateLevelButtons = true;
				DisableInputForAllTiers();
			}
			else if (onPressedMessage.Contains("Tier4"))
			{
				selectedTier = 4;
				requestUpdateLevelButtons = true;
				DisableInputForAllTiers();
			}
			else if (onPressedMessage.Contains("Tier5"))
			{
				selectedTier = 5;
				requestUpdateLevelButtons = true;
				DisableInputForAllTiers();
			}
			else if (onPressedMessage.Contains("TierNext"))
			{
				// Stops at the last tier, so selectedTier stays within 0..numTiers-1.
				if (selectedTier < numTiers-1)
				{
					selectedTier++;
					requestUpdateLevelButtons = true;
					DisableInputForAllTiers();
				}
			}
			else if (onPressedMessage.Contains("TierPrev"))
			{
				if (selectedTier > 0)
				{
					selectedTier--;
					requestUpdateLevelButtons = true;
					DisableInputForAllTiers();
				}
			}
			else if (onPressedMessage.Contains("soon"))
			{
				// This is a "coming soon" level button. Do nothing.
			}
			else
			{
				base.ProcessMessage(sender, message);
			}
		}
		else
		{
			base.ProcessMessage(sender, message);
		}
    }
	
	/// <summary>
	/// Full rebuild used after a dialog closes: restores buttons, tier navigation and the coin
	/// display.
	/// </summary>
	private void SetupAll()
	{
		SetupLevelButtons();
		UpdateNextPrevTierButtons();
		ShowTierButtons();
		UpdateTotalCoins();
		UISystem.Instance.RefreshChildren();
	}
	
	private void UpdateTotalCoins()
	{
		totalCoins.TextValue = "~" + CoinsManager.GetTotalCoins().ToString();
	}
	
	private void UpdateNextPrevTierButtons()
	{
		// Prev is hidden on the first tier and next on the last; with a single tier both are
		// hidden.
		if (selectedTier == 0)
		{
			prevTier.RequestHide();
		}
		else
		{
			prevTier.Show();
		}
		
		if (selectedTier == numTiers-1)
		{
			nextTier.RequestHide();
		}
		else
		{
			nextTier.Show();
		}
	}
	
	private void HideNextPrevTierButtons()
	{
		prevTier.RequestHide();
		nextTier.RequestHide();
	}
	
    private void ShowTierButtons()
	{
		tierMarker.Show();
		foreach (UIElement crumb in tierCrumbs)
		{
			crumb.Show();
		}
	}
	
	private void HideTierButtons()
	{
		tierMarker.RequestHide();
		foreach (UIElement crumb in tierCrumbs)
		{
			crumb.RequestHide();
		}
	}

    public override void UpdateUI(float deltaTime)
    {
		base.UpdateUI(deltaTime);
		
		// Target offset for the selected tier, e.g. tier 2 with tierWidth 8 gives -16.
		float finalProgress = selectedTier * -tierWidth;
		// Moves one sixteenth of the remaining distance per call, not scaled by deltaTime. From 0
		// toward -8 the first call gives -0.5, and the gap shrinks by 15/16 each call, so it takes
		// 33 calls to get within 1 unit.
		scrollX = ((scrollX * (16.0f -1.0f)) + (finalProgress * 1.0f)) / 16.0f;
		// Always clamp
		scrollX = Mathf.Clamp(scrollX, ((numTiers-1) * -tierWidth), 0.0f);
		
		if (levelButtonsParent != null)
		{
			Vector3 pos = levelButtonsParent.position;
			// The offset is relative to this controller's x, so all tier columns slide together.
			pos.x = scrollX + transform.position.x;
			levelButtonsParent.position = pos;
		}
		
		if (tierMarker != null)
		{
			Vector3 pos = tierMarker.transform.position;
			// The marker jumps straight to the selected tier's crumb; tierCrumbs and tierNames
			// need an entry for every tier index.
			pos.x = tierCrumbs[selectedTier].transform.position.x;
			tierMarker.transform.position = pos;
		}
		
		// Input returns only once the scroll is within 1 unit of its target, so presses are
		// ignored while tiers slide.
		if (requestUpdateLevelButtons && Mathf.Abs(scrollX - finalProgress) < 1.0f)
		{
			requestUpdateLevelButtons = false;
			UpdateNextPrevTierButtons();
			ActivateInputForTier(selectedTier);
			ShowTierTitle();
		}
		
		if (requestSetupAll > 0)
		{
			// Pre-decrement: a value of 10 runs SetupAll on the tenth call, a value of 1 on the
			// next call.
			if (--requestSetupAll == 0)
			{
				SetupAll();
			}
		}
    }

    protected override void OnShow()
    {
		UISystem.Instance.ModalListner = this;
		
		// Buttons are built at once; input for selectedTier is enabled later by UpdateUI, and any
		// pending rebuild from a previous showing is cancelled.
		SetupLevelButtons();
		
		requestUpdateLevelButtons = true;
		requestSetupAll = 0;
		
		MainMenuController.HideConfirmDialog();
		MainMenuController.HideInsufficientFundsDialog();
		
		// Outside the editor, ads are hidden when the AdFree flag is stored and true; a missing
		// flag counts as false.
		if (!Application.isEditor)
		{
			bool purchasedAdFree = false;
			if (!GameDatabase.Instance.TryGetValue("AdFree", out purchasedAdFree))
			{
				purchasedAdFree = false;
			}
			if (purchasedAdFree)
			{
				AdMobUnityPlugin.HideAds();
			}
		}
		
		UpdateTotalCoins();
		
        base.OnShow();
    }

    protected override void OnHide()
    {
		MainMenuController.HideConfirmDialog();
		MainMenuController.HideInsufficientFundsDialog();
		
        UISystem.Instance.ModalListner = null;
		
		DestroyLevelButtons();
		
		// Clears pending flags so UpdateUI starts no late rebuild or input change after hiding.
		requestUpdateLevelButtons = false;
		requestSetupAll = 0;
		
        base.OnHide();
	}
	
	protected void SetupLevelButtons()
	{
		// The previous button set is destroyed first so repeated calls don't stack copies under
		// this transform.
		DestroyLevelButtons();
		
		levelButtons = new List<List<UIElement>>();
		
		// The parent must be named LevelButtons, since DestroyLevelButtons finds it by that name.
		GameObject levelButtonsObject = new GameObject("LevelButtons", new Type[] { typeof(UIElement) } );
		levelButtonsParent = levelButtonsObject.transform;
		levelButtonsParent.parent = transform;
		
		UIElement levelButtonsElement = levelButtonsParent.GetComponent<UIElement>();
		levelButtonsParent.transform.position = new Vector3(0, 0, 6);
		levelButtonsElement.InitUI();
		levelButtonsElement.Show();
		
		LoadLevelDefs();
		
		// Load the template level button
		Transform buttonTemplate = (UISystem.Instance.GetElement("LevelTemplate")).transform;
		Transform textTemplate = (UISystem.Instance.GetElement("LevelTemplate_Stats")).transform;
		// The templates serve only as sources for Instantiate and are kept hidden.
		buttonTemplate.GetComponent<UIElement>().RequestHide();
		textTemplate.GetComponent<UIElement>().RequestHide();
		
		// Tiers are numbered from zero, so the highest tier plus one gives the count; Max throws
		// if no level definitions loaded. Tiers with no levels still get an empty list.
		numTiers = levelDefs.Max(l => l.Value.tier) + 1;
		Vector3[] nextButtonPositions = new Vector3[numTiers];
		bool lockedText = false;
		for (int t = 0; t < numTiers; t++)
		{
			// Each tier's first column starts at x = t * tierWidth - 4.5, e.g. tier 1 with width 8
			// starts at 3.5.
			nextButtonPositions[t] = new Vector3((t * tierWidth) - 4.5f, buttonYStart, levelButtonsParent.transform.position.z);
			levelButtons.Add(new List<UIElement>());
		}
		
		int totalCoins = 0;
		// A failure reading the coin total is logged and treated as zero coins.
		try
		{
			totalCoins = CoinsManager.GetTotalCoins();
		}
		catch (System.Exception ex)
		{
			Debug.LogException(ex);
		}
		
		// Iterate over all defs using LINQ order by cost
		foreach (KeyValuePair<string, LevelDefinition<string>> level in levelDefs.OrderBy(l => l.Value.cost))
		{
			int tier = level.Value.tier;
			
			// Instantiate a new button object
			Vector3 newButtonPosition = nextButtonPositions[tier];
			// Each level gets its own copy of the template button, parented under the scrolling
			// LevelButtons object.
			GameObject buttonObject = Instantiate(buttonTemplate.gameObject, newButtonPosition, Quaternion.identity) as GameObject;
			UIButton button = buttonObject.GetComponent<UIButton>();
			buttonObject.transform.parent = levelButtonsParent;
			buttonObject.name = level.Value.name;
			button.gameDatabaseValue = level.Key;
			button.transform.position = newButtonPosition;
			button.InitUI();
			button.Show();
			
			// Add to stats object if required
			GameObject statsObject = Instantiate(textTemplate.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
			UILabel statsLabel = statsObject.GetComponent<UILabel>();
			statsObject.transform.parent = buttonObject.transform;
			statsObject.name = level.Value.name + "_Stats";
			// The label sits buttonStatsYOffset below its button and 0.3 units nearer in z; as a
			// child of the button it moves and is destroyed with it.
			statsObject.transform.position = new Vector3(newButtonPosition.x, newButtonPosition.y - buttonStatsYOffset, newButtonPosition.z - 0.3f);
			statsLabel.InitUI();
			
			// Add to the list of created buttons / controls
			levelButtons[tier].Add(button);
			
			// Stacks buttons down the column; with defaults 9.0 and 0.85, fifteen buttons fit (y
			// 9.0 down to -2.9) before y passes -3 and the next starts a new column 7 units right.
			nextButtonPositions[tier].y -= buttonYSpacing;
			if (nextButtonPositions[tier].y < -3.0f)
			{
				nextButtonPositions[tier].x += 7.0f;
				nextButtonPositions[tier].y = buttonYStart;
			}
			
			// Names containing Soon become inert placeholder buttons regardless of cost.
			if (level.Value.name.Contains("Soon"))
			{
				button.TextValue = "Coming Soon";
				button.onPressedMessage = "soon";
				button.activateEffects = new List<UIEffect>();
			}
			else if (level.Value.cost > 0 && !ItemPurchased(button.gameDatabaseValue))
			{
				string buttonText = "{" + level.Value.cost.ToString();
				button.onPressedMessage = "PurchaseLevel";
				statsLabel.RequestHide();
				
				// Because levels come in cost order and lockedText is shared across all tiers, the
				// cheapest unaffordable level still shows its price and every later unaffordable
				// one shows Locked.
				if (level.Value.cost > totalCoins)
				{
					if (lockedText)
					{
						button.ChildElements.Where(e => e.name == "Locked").First().Show();
						buttonText = "  Locked";
					}
					lockedText = true;
				}
				
				button.TextValue = buttonText;
			}
			else
			{
				// Free or already bought levels are playable; the stats label shows the score
				// stored under the level key plus _HighScore, or stays hidden if none is stored.
				string highScoreDatabaseKey = button.gameDatabaseValue + "_HighScore";
				button.TextValue = level.Value.name;
				button.onPressedMessage = "LevelSelected";
				if (level.Value.name.Contains("Soon"))
				{
					button.onPressedMessage = "soon";
					button.activateEffects = new List<UIEffect>();
				}
				
				int savedHighScore;
				if (GameDatabase.Instance.TryGetValue(highScoreDatabaseKey, out savedHighScore))
				{
					string statsString = "Top Score: " + savedHighScore.ToString() + "!";
					statsLabel.TextValue = statsString;
					statsLabel.Show();
				}
				else
				{
					statsLabel.RequestHide();
				}
			}
		}
	}
	
	protected void DestroyLevelButtons()
	{
		// Finds the parent made by SetupLevelButtons; the per-tier list is emptied rather than
		// dropped, so ActivateInputForTier then loops over nothing.
		Transform levelButtonObject = transform.FindChild("LevelButtons");
		if (levelButtonObject != null)
		{
			Destroy(levelButtonObject.gameObject);
		}
		if (levelButtons != null)
		{
			levelButtons.Clear();
		}
	}
	
	private void ShowTierTitle()
	{
		tierTitle.TextValue = tierNames[selectedTier];
		tierTitle.Show();
	}
	
	private void HideTierTitle()
	{
		tierTitle.TextValue = tierNames[selectedTier];
		tierTitle.RequestHide();
	}
	
	private void DisableInputForAllTiers()
	{
		ActivateInputForTier(-1);
	}
	
	/// <summary>
	/// Only the tier equal to tierToActivate gets input; a negative value turns off every tier and
	/// the back and buy buttons too.
	/// </summary>
	private void ActivateInputForTier(int tierToActivate)
	{
		for (int t = 0; t < levelButtons.Count; t++)
		{
			bool input = (t == tierToActivate);
			foreach(UIElement element in levelButtons[t])
			{
				element.AllowInput = input;
			}
		}
		
		bool sharedInput = tierToActivate >= 0;
		backButton.AllowInput = sharedInput;
		buyButton.AllowInput = sharedInput;
	}
	
	// Static methods
	protected static LevelDefinition<string> LoadLevelHeader(TextAsset textAsset)
	{
		try
		{
			// The full level, landscape included, is deserialized only to read its header fields;
			// the copy carries level set to Header instead.
			LevelDefinition<SplineLandscape> tempLevel = GarviRio.Serializer.Deserialize<LevelDefinition<SplineLandscape>>(textAsset.text);
			// Copy the header info into a new level def with empty landscape
			LevelDefinition<string> header = new LevelDefinition<string>()
			{
				cost = tempLevel.cost,
				description = tempLevel.description,
				level = "Header",
				name = tempLevel.name,
				sort = tempLevel.sort,
				tier = tempLevel.tier
			};
	
			return header;
		}
		catch (Exception ex)
		{
			// Any parse failure is logged and yields null, which LoadLevelDefs skips.
			Debug.Log(ex);
			return null;
		}
	}

	protected bool ItemPurchased(string itemDatabaseValue)
	{
		// Purchase flags live under the level key plus _Purchased; a missing key means not
		// purchased.
		string key = itemDatabaseValue + "_Purchased";
		bool purchased;
		if (!GameDatabase.Instance.TryGetValue(key, out purchased))
		{
			purchased = false;
		}
		return purchased;
	}
	
	protected int GetItemCost(string itemName)
	{
		// Returns testItemCost whatever name is passed.
		int result = testItemCost;
		return result;
	}
	
	protected bool PurchaseItem(string itemDatabaseValue)
	{
		int cost = levelDefs[itemDatabaseValue].cost;
		
		// Already-bought levels are not charged again; the false result makes ProcessMessage keep
		// the pending item.
		if (ItemPurchased(itemDatabaseValue))
		{
			return false;
		}
		
		// Flag set, coins charged, then the database saved.
		GameDatabase.Instance.SetValue(itemDatabaseValue + "_Purchased", "true");
		CoinsManager.SubtractCoins(cost);
		GameDatabase.Instance.Save();
		
		return true;
	}
}
