using UnityEngine;
using GarviRio;
using GarviRio.UI;

/// <summary>
/// The player's coins, shown in the race. HoldDown keeps it in view with the current total, even
/// once the HUD around it has been hidden.
/// </summary>
public class CoinsTally : UIElement
{
	public void HoldDown()
	{
		TextValue = "~" + CoinsManager.GetTotalCoins();

		if (IsHidden)
		{
			Show();
		}
	}
}
