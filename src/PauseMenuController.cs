/*
 * Pause menu that takes modal input while shown and syncs its sound and music toggles with the
 * stored settings. Button presses are dispatched by sender name: Resume and TestFinished act at
 * once, while Quit and Restart subscribe to FadeToBlack.OnOut and start a fade, so the level quits
 * or restarts only after the fade completes. Toggle messages apply the stored setting to
 * SoundManager and save; anything unmatched goes to the base controller.
 */
using System;

using UnityEngine;

using GarviRio;
using GarviRio.UI;

public class PauseMenuController : UIController
{
	public UIToggle soundToggle;
	public UIToggle musicToggle;
	
    protected override void OnShow()
    {
		UISystem.Instance.ModalListner = this;
		soundToggle.toggleState = GameDatabase.Instance.GetValue<bool>("SoundEnabled");
		musicToggle.toggleState = GameDatabase.Instance.GetValue<bool>("MusicEnabled");
        base.OnShow();
    }
	
	protected override void OnHide()
    {
        UISystem.Instance.ModalListner = null;
		base.OnHide();
    }

    public override void ProcessMessage(UIElement sender, string message)
    {
        Debug.Log("[PauseMenuController] Processing message:" + message);
		if (message == "OnButtonPressed")
		{
			switch(sender.name)
			{
			case "Quit":
				FadeToBlack.Instance.OnOut += OnFadedOutQuit;
				FadeToBlack.Instance.FadeOut();
				// Each handled case returns so the base controller does not also process the
				// message.
				return;
			case "Restart":
				FadeToBlack.Instance.OnOut += OnFadedOutRestart;
				FadeToBlack.Instance.FadeOut();
				return;
			case "Resume":
				Level.Instance.ResumeGame();
				return;
			case "TestFinished":
				RacingLevel.Instance.TestRaceFinished();
				return;
            }
		}
		if (message.Contains("OnToggle"))
		{
			switch (sender.name)
			{
			case "Music":
				SoundManager.Instance.MusicEnabled = GameDatabase.Instance.GetValue<bool>("MusicEnabled");
				GameDatabase.Instance.Save();
				return;
				
			case "Sound":
				SoundManager.Instance.SoundEnabled = GameDatabase.Instance.GetValue<bool>("SoundEnabled");
				GameDatabase.Instance.Save();
				return;
			}
		}
		base.ProcessMessage(sender, message);
    }
	
	private void OnFadedOutRestart(object sender, EventArgs e)
	{
		Level.Instance.RestartGame();
	}
	
	private void OnFadedOutQuit(object sender, EventArgs e)
	{
		Level.Instance.QuitToMenu();
	}
}
