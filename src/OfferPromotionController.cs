/*
 * Handles the coin promotion offer: any button press counts as one view, incrementing the counter
 * under MainMenuController's key. OK saves, starts the Android purchase of coins_promo1 and
 * returns to MainMenu; Cancel saves and returns; other presses leave the new count unsaved, and
 * non-button messages are ignored.
 */
using UnityEngine;

using GarviRio;
using GarviRio.Sprite;
using GarviRio.UI;

public class OfferPromotionController : UIController
{
    public override void ProcessMessage(UIElement sender, string message)
    {
		if (sender.GetType() == typeof(UIButton))
		{
			UIButton sb = (UIButton)sender;	
			string onPressedMessage = sb.onPressedMessage;
			string gameDatabaseValue = sb.gameDatabaseValue;
			string gameDatabaseKey = sb.gameDatabaseKey;
			
			int numberOfViews = GameDatabase.Instance.GetValue<int>(MainMenuController.numberOfViewsGameDatabaseKey);
			GameDatabase.Instance.SetValue(MainMenuController.numberOfViewsGameDatabaseKey, numberOfViews +1);
			
			switch (((UIButton)sender).onPressedMessage)
			{
			case "OK":
				GameDatabase.Instance.Save();
				AndroidPurchases.PurchaseItem("coins_promo1");
				UISystem.Instance.NavigateTo("MainMenu");
				break;
			case "Cancel":
				GameDatabase.Instance.Save();
				UISystem.Instance.NavigateTo("MainMenu");
				break;
			default:
				break;
			}
		}
    }

    protected override void OnShow()
    {
        base.OnShow();
    }

    protected override void OnHide()
    {
        base.OnHide();
    }
}
