/*
 * Runs a tier-selection menu that fills a list selector with tier names and shows one button,
 * built from a template, for the tier currently selected. On show it becomes the modal listener,
 * moves the camera, restores the last shown tier from the game database and builds that tier's
 * button and completion percent. Each time the selector generates a new item, the tier index
 * changes and the button and percent are rebuilt. Pressing the button navigates to the racing
 * level menu.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GarviRio.UI;
using GarviRio;

public class TierMenu : UIController {

	const string tierSelectedMessage = "TierMenu_TierSelected";

	/// <summary>
	/// Database key holding the tier index saved on every rebuild and read back on the next show.
	/// </summary>
	const string lastShownTierSelectionKey = "RacingLevelMenu_LastShownTier";
	public CameraWarpPoint cameraWarpPoint;

	public UIElement tierNameElement;
	public UIElement tierPercentElement;
	public UIListSelector tierSelector;
	
	int selectedTier;
	UIElement currentTierButton;
	
	/// <summary>
	/// Parallel to tierNames and indexed by the same tier number; the fifth tier reuses the first
	/// tier's icon.
	/// </summary>
	string[] tierIconNames = new string[] { "Forest", "Snow", "Desert", "City", "Forest" };
	string[] tierNames = new string[] { "Forest", "Snow", "Desert", "City", " Forest Extreme" };
	
	#region implemented abstract members of UIController
	
	public override void ProcessMessage (UIElement sender, string message)
	{
		
		GameDatabase database = GameDatabase.Instance;
		// Exact type check, so subclasses of UIButton skip this switch and go straight to the base
		// handler.
		if (sender.GetType() == typeof(UIButton)) {
			UIButton uiButton = (UIButton)sender;
			string uiButtonMessage = uiButton.onPressedMessage;
			string uiButtonDataBaseValue = uiButton.gameDatabaseValue;
			string uiButtonDataBaseKey = uiButton.gameDatabaseKey;
			
			switch (uiButton.onPressedMessage) {
			case tierSelectedMessage:
				UISystem.Instance.NavigateTo("RacingLevelMenu");
				return;
			default:
				break;
			}
		}
		base.ProcessMessage(sender, message);
	}
	
	public override void UpdateUI (float deltaTime)
	{
		base.UpdateUI (deltaTime);
	}
	
	protected override void OnShow ()
	{
		UISystem.Instance.ModalListner = this;
		
		Camera.main.GetComponent<CameraWarpController>().WarpToPoint(cameraWarpPoint);
		
		// With no saved value, the menu starts at the first tier.
		if (!GameDatabase.Instance.TryGetValue(lastShownTierSelectionKey, out selectedTier)) {
			selectedTier = 0;
		}
		
		// Level definitions must be loaded before CreateCurrentTier filters them by tier.
		RacingLevelMenu.LoadLevelDefs();
		
		// Paired with the unsubscribe in OnHide so repeated shows do not stack handlers.
		tierSelector.OnNewItemGenerated += tierSelector_OnNewItemGenerated;
		
		List<object> tiers = tierNames.ToList<object>();
		tierSelector.CreateItemList(tiers, selectedTier);
		
		CreateCurrentTier();
		
		base.OnShow ();
	}
	
	void tierSelector_OnNewItemGenerated (object listItem, UIListSelector.ListSelectorEventArgs e)
	{
		selectedTier = e.listItemIndex;
		CreateCurrentTier();
	}
	
	protected override void OnHide ()
	{
		
		UISystem.Instance.ModalListner = null;
		if (currentTierButton != null) {		
			GameObject.DestroyImmediate(currentTierButton.gameObject);
		}
		
		tierSelector.OnNewItemGenerated -= tierSelector_OnNewItemGenerated;
		
		base.OnHide ();
	}

	#endregion
	
	void CreateCurrentTier()
	{
		//display the tier name
		if (tierNameElement != null) {
			tierNameElement.TextValue = tierNames[selectedTier];
		}
		
		//calc level completion
		LevelDefinition<string>[] tierDefs = RacingLevelMenu.LevelDefs.Where(l => l.tier == selectedTier).ToArray();
		int count = tierDefs.Length;
		int numComplete = 0;
		foreach (LevelDefinition<string> tierDef in tierDefs) {
			// A level counts as cleared only when its "_Cleared" flag is stored and true; a
			// missing key counts as not cleared.
			string levelCompleteKey = tierDef.level + "_Cleared";
			bool levelComplete;
			if (!GameDatabase.Instance.TryGetValue<bool>(levelCompleteKey, out levelComplete)) {
				levelComplete = false;
			}
			
			if (levelComplete){
				numComplete++;
			}
		}
		
		// For example, 3 cleared of 8 gives 37.5, which rounds to 38%.
		int percentComplete = Mathf.RoundToInt((float)numComplete/(float)count*100f);
		tierPercentElement.TextValue = percentComplete + "%";
		
		// Removes the previous tier's button so only one exists at a time.
		if (currentTierButton != null) {		
			GameObject.DestroyImmediate(currentTierButton.gameObject);
		}
		
		Transform tierItemTemplate = UISystem.Instance.GetElement("LevelItemTemplate").transform;
		// Hides the template itself; the menu shows only the clone made from it.
		tierItemTemplate.GetComponent<UIElement>().RequestHide();

		GameObject tierButtonObject = GameObject.Instantiate(tierItemTemplate.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
		UIButton button = tierButtonObject.GetComponent<UIButton>();
		tierButtonObject.transform.parent = transform;
		tierButtonObject.name = "TierSelectorButton";
		
		tierButtonObject.transform.localPosition = new Vector3(0, -1f, -0.1f);
		
		if (selectedTier < tierIconNames.Length) {
			button.frameName = tierIconNames[selectedTier];
			button.frameNamePressed = tierIconNames[selectedTier];
			button.maintainFrameAspect = true;
		}
		button.onPressedMessage = tierSelectedMessage;
		button.InitUI();
		button.Show();
		currentTierButton = button;
		
		GameDatabase.Instance.SetValue(lastShownTierSelectionKey, selectedTier);
	}
}
