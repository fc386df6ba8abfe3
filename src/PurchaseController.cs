/*
 * Sends store button presses to the Android purchase calls and manages the store's dialogs and
 * ad-free stickers. Every message reaches the base controller first. After that, a UIButton whose
 * press message is Store_Purchase buys the item named by its gameDatabaseValue, and Store_Restore
 * restores earlier transactions.
 */
using System;
using GarviRio;
using GarviRio.UI;
using UnityEngine;

public class PurchaseController : UIController
{
	public UIElement[] adFreeStickers;

	public override void ProcessMessage(UIElement sender, string message)
	{
		base.ProcessMessage(sender, message);

		// This is an exact type match, so subclasses of UIButton are not handled here.
		if (sender.GetType() == typeof(UIButton))
		{
			UIButton button = (UIButton)sender;
			string buttonMessage = button.onPressedMessage;
			string gameDatabaseValue = button.gameDatabaseValue;
			string gameDatabaseKey = button.gameDatabaseKey;

			if (buttonMessage == "Store_Purchase")
			{
				AndroidPurchases.PurchaseItem(gameDatabaseValue);

				return;
			}
			else if (buttonMessage == "Store_Restore")
			{
				AndroidPurchases.RestoreTransactions();

				return;
			}
		}
	}
	
	protected override void OnShow()
	{
		// Errors while hiding the dialogs are logged instead of thrown, so the store screen still
		// opens.
		try
		{
			MainMenuController.HideConfirmDialog();
			MainMenuController.HideInsufficientFundsDialog();
		}
		catch (Exception exc)
		{
			Debug.LogException(exc);
		}

		base.OnShow();

		// The stickers are shown only while AdFree is false; nothing here hides them when it is
		// true.
		if (!GameDatabase.Instance.GetValue<bool>("AdFree"))
		{
			foreach (UIElement elem in adFreeStickers)
			{
				elem.Show();
			}
		}
	}

	protected override void OnHide()
	{
		// try to close store dialogs
		MainMenuController.HideConfirmDialog();
		MainMenuController.HideInsufficientFundsDialog();

		base.OnHide();
	}
}
