/*
 * Routes in-game HUD button presses by element name to pause, the editor, or a restart that fades
 * to black and then reloads the current scene. Named prompts can also be shown, optionally with
 * new text, or hidden one at a time or all together.
 */
using UnityEngine;
using System;
using GarviRio;
using GarviRio.UI;

public class InGameHUDController : UIController
{
    public UIElement promptsParent;
    public UITimeDisplay raceTimer;
    public CoinsTally coinsTally;

    public override void ProcessMessage(UIElement sender, string message)
    {
        if (message == "OnButtonPressed")
        {
            switch (sender.name)
            {
                case "Pause":
                    Level.Instance.PauseGame();
                    return;
                case "Editor":
                    Level.Instance.StartEditing();
                    return;
                case "Restart":
                    // The handler is attached before the fade starts so that it is in place when
                    // the fade-out completes; the scene reload happens in OnFadedOutRestart.
                    FadeToBlack.Instance.OnOut += OnFadedOutRestart;
                    FadeToBlack.Instance.FadeOut();
                    return;
            }
        }
        base.ProcessMessage(sender, message);
    }

    private void OnFadedOutRestart(object sender, EventArgs e)
    {
        Application.LoadLevel(Application.loadedLevelName);
    }

    public void ShowPrompt(string promptName)
    {
        UIElement prompt = UISystem.Element(promptName);
        if (prompt.IsHidden)
        {
            prompt.Show();
        }
    }

    public void ShowPrompt(string promptName, string promptText)
    {
        UIElement prompt = UISystem.Element(promptName);
        prompt.TextValue = promptText;
        if (prompt.IsHidden)
        {
            prompt.Show();
        }
    }

    public void HidePrompt(string promptName)
    {
        UIElement prompt = UISystem.Element(promptName);
        // Only idle prompts are asked to hide, so a prompt that is mid-transition is left alone.
        if (prompt.IsIdle)
        {
            prompt.RequestHide();
        }
    }

    public void HideAllPrompts()
    {
        foreach (UIElement prompt in promptsParent.ChildElements)
        {
            if (prompt.IsIdle)
            {
                prompt.RequestHide();
            }
        }
    }
}
