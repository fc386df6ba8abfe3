/*
 * Acts as the modal dialog for insufficient funds: it registers itself with the UI system while
 * shown and clears that on hide, shows the optional buy-coins button, and exposes write-only
 * message and price text.
 */
using UnityEngine;
using GarviRio;
using GarviRio.UI;

public class InsufficientFundsController : UIController
{
    public UIElement buyCoinsButton;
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
        UISystem.Instance.ModalDialog = this;
        if (buyCoinsButton)
        {
            buyCoinsButton.Show();
        }
        base.OnShow();
    }

    protected override void OnHide()
    {
        UISystem.Instance.ModalDialog = null;
        base.OnHide();
    }
}
