/*
 * Fills in the end-of-race screen when it opens and routes its button presses. The level's
 * completion flag decides whether the win or the lose widgets are shown. OnShow caches that flag
 * in levelCleared, which UpdateUI and the Quit branch of ProcessMessage read later, so OnShow has
 * to run before either of them. Leaving through ExitToMainMenu stores a menu route name in the
 * game database, saves, and hands control back to the level.
 */
using UnityEngine;
using GarviRio;
using GarviRio.UI;

public class PostGameMenuController : UIController
{
	public bool postedToFacebook = false;

	public UIElement winElement, loseElement;
	public UIElement restartButton, quitButton;
	public UIElement completionBonusElement;
	public UIElement totalCoinsElement;
	public UIElement gameOverTextElement;
	public UIElement newHighScoreElement;
	public CoinsTally inGameCoinsTally;
	public Vector3 coinsTallyTargetPos;

	private bool levelCleared = false;
	
	protected override void OnShow()
	{
		GameDatabase gdb = GameDatabase.Instance;

		UILabel gameOverLabel = UISystem.Instance.GetElement("GameOverHeader") as UILabel;

		string nextLevelName = gdb.GetValue<string>("NextLevelName");

		// Cached here because UpdateUI and the Quit button both depend on it while the screen
		// stays open.
		levelCleared = Level.Instance.levelCompleted;
		
		if (levelCleared)
		{
			int completionBonus = Level.Instance.CompletionBonus;

			gameOverLabel.TextValue = "Level Cleared!";
			if (winElement != null)
			{
				winElement.Show();
			}
			if (completionBonusElement != null)
			{
				completionBonusElement.TextValue = "~ " + completionBonus + " Bonus!";
				completionBonusElement.Show();
			}
			if (inGameCoinsTally != null)
			{
				inGameCoinsTally.HoldDown();
				inGameCoinsTally.transform.position = coinsTallyTargetPos;
			}
		}
		else
		{
			gameOverLabel.TextValue = "Game Over!";
			if (loseElement != null)
			{
				loseElement.Show();
			}
		}

		// These two elements exclude each other: when gameOverTextElement is assigned, the total
		// coins label is never filled or shown.
		if (gameOverTextElement != null)
		{
			UILabel gameOverTextLabel = gameOverTextElement as UILabel;
			gameOverTextLabel.TextValue = "You finished the race!";
		}
		else if (totalCoinsElement != null)
		{
			totalCoinsElement.TextValue = "~" + CoinsManager.GetTotalCoins();
			totalCoinsElement.Show();
		}

		postedToFacebook = false;

		base.OnShow();
	}

	public override void UpdateUI(float deltaTime)
	{
		// Runs on every UI update, so the coin tally stays held and pinned at coinsTallyTargetPos
		// even if something else moves it between frames.
		if (levelCleared && inGameCoinsTally != null)
		{
			inGameCoinsTally.HoldDown();
			inGameCoinsTally.transform.position = coinsTallyTargetPos;
		}

		base.UpdateUI(deltaTime);
	}

	public override void ProcessMessage(UIElement sender, string message)
	{
		if (message == "OnButtonPressed")
		{
			switch (sender.name)
			{
				case "Quit":
					// A cleared level returns the player to the level picker, and a failed one
					// returns them to the main menu.
					if (levelCleared)
					{
						ExitToMainMenu("RacingLevelMenu");
					}
					else
					{
						ExitToMainMenu("MainMenu");
					}
					return;
				case "Garage":
					ExitToMainMenu("GarageMenu");
					return;
				case "Restart":
					Level.Instance.RestartGame();
					return;
				case "Facebook":
					return;
			}
		}

		base.ProcessMessage(sender, message);
	}

	private void ExitToMainMenu(string subMenuRouteName)
	{
		// RouteController reads this key in its next Awake to pick the starting menu, so the value
		// is saved before the level quits.
		GameDatabase.Instance.SetValue(RouteController.databaseKey, subMenuRouteName);

		GameDatabase.Instance.Save();

		Level.Instance.QuitToMenu();
	}
}
