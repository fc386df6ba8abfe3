using UnityEngine;
using GarviRio;
using GarviRio.UI;

/// <summary>
/// Modal dialog asking the player to confirm a purchase. Its OK and Cancel buttons reach the
/// ModalListner, the screen that raised it.
/// </summary>
public class ConfirmPurchaseController : UIController
{
    public UIElement message;
    public UIElement price;

    public string Message
    {
        set { message.TextValue = value; }
    }

    public int Price
    {
        set { price.TextValue = value.ToString(); }
    }

    protected override void OnShow()
    {
        // While it is shown, this dialog is the modal one.
        UISystem.Instance.ModalDialog = this;
        base.OnShow();
    }

    protected override void OnHide()
    {
        UISystem.Instance.ModalDialog = null;
        base.OnHide();
    }
}
