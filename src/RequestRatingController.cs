/*
 * Handles the buttons of the rating prompt. Every UIButton press first adds one to the main menu
 * view counter, which RouteController also increments. OK then records the rating flag, saves,
 * opens the store page and returns to the main menu. Already records the flag and saves without
 * navigating away, and Cancel only saves and returns to the main menu.
 */
using GarviRio;
using GarviRio.UI;
using UnityEngine;

public class RequestRatingController : UIController
{
	public const string hasProvidedRatingKey = "Rating_HasProvidiedRating";

	public override void ProcessMessage(UIElement sender, string message)
	{
		if (sender.GetType() == typeof(UIButton))
		{
			UIButton button = (UIButton)sender;
			string buttonMessage = button.onPressedMessage;
			string gameDatabaseValue = button.gameDatabaseValue;
			string gameDatabaseKey = button.gameDatabaseKey;

			// RouteController compares this counter against its prompt thresholds, so each press
			// here moves it one view further.
			int numberOfViews = GameDatabase.Instance.GetValue<int>(MainMenuController.numberOfViewsGameDatabaseKey);
			GameDatabase.Instance.SetValue(MainMenuController.numberOfViewsGameDatabaseKey, numberOfViews+1);

			switch (button.onPressedMessage)
			{
				case "OK":
					// Once this flag is true, CheckForRatingRequest never offers the prompt again.
					GameDatabase.Instance.SetValue(hasProvidedRatingKey, true);

					GameDatabase.Instance.Save();

					Application.OpenURL("market://details?id=com.PrireRio.StuntTruckRacing");

					UISystem.Instance.NavigateTo("MainMenu");
					break;
				case "Already":
					GameDatabase.Instance.SetValue(hasProvidedRatingKey, true);

					GameDatabase.Instance.Save();
					break;
				case "Cancel":
					GameDatabase.Instance.Save();

					UISystem.Instance.NavigateTo("MainMenu");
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
