using UnityEngine;
using GarviRio;
using GarviRio.UI;

/// <summary>
/// Modal dialog asking the player to confirm a purchase: the insufficient-funds dialog's Message,
/// Price and modal show and hide, with no buy-coins button. Its OK and Cancel buttons reach the
/// ModalListner, the screen that raised it.
/// </summary>
public class ConfirmPurchaseController : InsufficientFundsController
{
}
