using GarviRio;

using UnityEngine;

namespace GarviRio.UI
{
/// <summary>
/// A screen or dialog. Its base ProcessMessage handles what the controllers pass on: while it is
/// the ModalDialog, messages go to the ModalListner; otherwise a button whose onPressedMessage
/// names a screen (a direct child of the UISystem) navigates to that screen.
/// </summary>
public class UIController : UIElement
{
    public override void ProcessMessage(UIElement sender, string message)
    {
        UISystem system = UISystem.Instance;
        if (system.ModalDialog == this &&
            system.ModalListner != null &&
            system.ModalListner != this)
        {
            system.ModalListner.ProcessMessage(sender, message);
            return;
        }

        UIButton button = sender as UIButton;
        if (message == "OnButtonPressed" &&
            button != null &&
            !string.IsNullOrEmpty(button.onPressedMessage))
        {
            UIElement screen = system.GetElement(button.onPressedMessage);
            if (screen != null &&
                screen.transform.parent == system.transform)
            {
                system.NavigateTo(button.onPressedMessage);
            }
        }
    }
};
};
