/*
 * Main menu controller that prepares stored settings at startup and hosts the purchase dialogs
 * other menus use. Awake loads the game database and seeds default keys plus starting coins, Start
 * applies the sound settings and starts menu music, and OnShow re-syncs the toggles, ad state and
 * camera each time the menu appears. Button presses handle quitting after a fade, choosing the
 * next level and unlocking levels, while toggle messages read the stored setting back and save it.
 * The static dialog helpers find the ConfirmPurchase and InsufficientFunds elements by name
 * through UISystem.
 */
using System;

using UnityEngine;

using GarviRio;
using GarviRio.Sprite;
using GarviRio.UI;

public class MainMenuController : UIController
{
	/// <summary>
	/// Shared with OfferPromotionController, which increments the count stored under this key.
	/// </summary>
	public static string numberOfViewsGameDatabaseKey = "MainMenu_NumberOfViews";
	
	public bool showAds = true;
	
	public Transform menuSprites;
	public UIToggle soundToggle;
	public UIToggle musicToggle;
	public CameraWarpPoint cameraWarpPoint;
	
    private UIElement _levelMenu = null;

    protected void Awake()
    {
		// Load runs before the seeding calls below so they work against the saved values.
		GameDatabase.Instance.Load();
		
        GameDatabase.Instance.SetValueIfKeyUnique("HighScore", 0);
        GameDatabase.Instance.SetValueIfKeyUnique("NumberOfPlays", 0);
		GameDatabase.Instance.SetValueIfKeyUnique("MusicEnabled", true);
		GameDatabase.Instance.SetValueIfKeyUnique("SoundEnabled", true);
		GameDatabase.Instance.SetValueIfKeyUnique("SelectedVehicle", "JumboRC");
		GameDatabase.Instance.SetValueIfKeyUnique("Rating_HasProvidiedRating", false);
		GameDatabase.Instance.SetValueIfKeyUnique(numberOfViewsGameDatabaseKey, 0);
		
		CoinsManager.SetStartingCoins(1000);
    }

	protected void Start()
	{
		SoundManager.Instance.MusicEnabled = GameDatabase.Instance.GetValue<bool>("MusicEnabled");
		SoundManager.Instance.SoundEnabled = GameDatabase.Instance.GetValue<bool>("SoundEnabled");
		SoundManager.Instance.PlayMusic("menumusic");
		
		RefreshAdmobStatus(showAds);
	}
	
	public static void RefreshAdmobStatus(bool allowAds)
	{
		// In the editor nothing changes; on device ads show only when allowed and the AdFree flag
		// is not set, a missing flag counting as not set.
		if (!Application.isEditor)
		{
			bool purchasedAdFree = false;
			if (!GameDatabase.Instance.TryGetValue("AdFree", out purchasedAdFree))
			{
				purchasedAdFree = false;
			}
			if (allowAds && !purchasedAdFree)
			{
				AdMobUnityPlugin.ShowAds();
			}
			else
			{
				AdMobUnityPlugin.HideAds();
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
			
			if (onPressedMessage == "ApplicationQuit")
			{
				// The quit waits for the fade-out to finish; the handler removes itself when it runs.
				FadeToBlack.Instance.OnOut += Instance_OnOutQuit;
				FadeToBlack.Instance.FadeOut();
				
				Debug.Log("Quitting");
			}
			else if (onPressedMessage == "SetNextLevel")
			{
				// Stores the button's value under NextLevelName for other code to read.
				GameDatabase.Instance.SetValue("NextLevelName", sb.gameDatabaseValue);
			}
			else if (onPressedMessage == "TestFacebook")
			{
			}
			else if (onPressedMessage == "UnlockAll")
			{
				DebugUnlockAllLevels();
			}
			else
			{
				base.ProcessMessage(sender, message);
			}
		}
		else if (message.Contains("OnToggle"))
		{
			switch (sender.name)
			{
			case "Music":
				Debug.Log("[Main Menu] Music toggle");
				// The toggle's state is read back from the database and then saved.
				SoundManager.Instance.ForceMusicEnabled = GameDatabase.Instance.GetValue<bool>("MusicEnabled");
				GameDatabase.Instance.Save();
				break;
				
			case "Sound":
				SoundManager.Instance.SoundEnabled = GameDatabase.Instance.GetValue<bool>("SoundEnabled");
				GameDatabase.Instance.Save();
				break;
				
			default:
				base.ProcessMessage(sender, message);
				break;
			}
		}
		else
		{
			base.ProcessMessage(sender, message);
		}
    }

	private void Instance_OnOutQuit(object sender, EventArgs e)
	{
		// Unsubscribes first so a later fade-out does not quit again; Application.Quit is ignored
		// in the editor, so the editor fades back in instead.
		FadeToBlack.Instance.OnOut -= Instance_OnOutQuit;
		Application.Quit();
		if (Application.isEditor)
		{
			FadeToBlack.Instance.FadeIn();
		}
	}
	
    protected override void OnShow()
    {
		UISystem.Instance.ModalListner = this;
		HideConfirmDialog();
		HideInsufficientFundsDialog();
		
		RefreshAdmobStatus(showAds);
		
		if (soundToggle != null)
		{
			soundToggle.toggleState = GameDatabase.Instance.GetValue<bool>("SoundEnabled");
		}
		if (musicToggle != null)
		{
			musicToggle.toggleState = GameDatabase.Instance.GetValue<bool>("MusicEnabled");
		}
		
		// Requires a CameraWarpController on the main camera.
		Camera.main.GetComponent<CameraWarpController>().WarpToPoint(cameraWarpPoint);
		
        base.OnShow();
    }

    protected override void OnHide()
    {
		HideConfirmDialog();
		HideInsufficientFundsDialog();
		
        UISystem.Instance.ModalListner = null;
		
		// Hide all the vehicles
		if(menuSprites != null)
		{
			// Every child of menuSprites is expected to carry a WorldSprite.
			foreach(Transform child in menuSprites)
			{
				WorldSprite wc = child.GetComponent<WorldSprite>();
				wc.Hide();
			}
		}
		base.OnHide();
	}
	
	// Static methods
	public static void ShowConfirmDialog(string message, int price)
	{
		// Looked up by name on every call; the as-cast gives null if the element is not a
		// ConfirmPurchaseController.
		ConfirmPurchaseController purchaseMessage = UISystem.Instance.GetElement("ConfirmPurchase") as ConfirmPurchaseController;
		purchaseMessage.Message = message;
		purchaseMessage.Price = price;
		purchaseMessage.Show();
	}
	
	public static void HideConfirmDialog()
	{
		UISystem.Instance.GetElement("ConfirmPurchase").RequestHide();
	}
	
	public static void ShowInsufficientFundsDialog()
	{
		UISystem.Instance.GetElement("InsufficientFunds").Show();
	}
	
	public static void HideInsufficientFundsDialog()
	{
		UISystem.Instance.GetElement("InsufficientFunds").RequestHide();
	}
	
	/// <summary>
	/// Marks the levels purchased under the "_Purchased" keys the level menus check.
	/// </summary>
	public static void DebugUnlockAllLevels()
	{
		Debug.Log("Unlocking all levels");
		GameDatabase.Instance.SetValue("Level01_Purchased", "true");
		GameDatabase.Instance.SetValue("Level02_Purchased", "true");
		GameDatabase.Instance.SetValue("Level03_Purchased", "true");
		GameDatabase.Instance.SetValue("Level04_Purchased", "true");
	}
}
