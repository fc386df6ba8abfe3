/*
 * A debug menu that handles button presses in ProcessMessage by changing the coin total, erasing
 * the saved profile, starting engine effects on a spawned vehicle, or opening dialogs. A matched
 * button returns early. Senders that are not UIButton, and unmatched messages, go to the base
 * controller. The coin label is refreshed when the menu is shown and after each coin change.
 */
using UnityEngine;

using GarviRio;
using GarviRio.UI;


public class DebugMenuController : UIController {
    public UIElement totalCoins;

    void UpdateTotalCoins() {
        totalCoins.TextValue = "~" + CoinsManager.GetTotalCoins().ToString();
    }

    public override void ProcessMessage(UIElement sender, string message) {

        // This is an exact type match, so a subclass of UIButton skips the switch and goes
        // straight to the base handler.
        if (sender.GetType() == typeof(UIButton)) {
            UIButton button = (UIButton)sender;


            string msg = button.onPressedMessage;
            string val = button.gameDatabaseValue;
            string key = button.gameDatabaseKey;


            // The switch reads the button's own onPressedMessage, not the message argument.
            switch (button.onPressedMessage) { 
                case "maxcoins":
                    CoinsManager.SetTotalCoins( 19999999 );
                    UpdateTotalCoins();
                    return;
                case "addcoins":
                    CoinsManager.AddCoins( 10000  );
                    UpdateTotalCoins();
                    return;
                case "nocoins":
                    CoinsManager.SetTotalCoins( 0  );
                    UpdateTotalCoins();
                    return;
                case "eraseprofile":
                    GameDatabase.Instance.Erase();
                    // Scene 0 is loaded after the erase, so the game restarts on the cleared data.
                    Application.LoadLevel(0);
                    return;
                case "explode":
                    // Takes the first VehicleSpawner found; with none in the scene, nothing
                    // happens.
                    VehicleSpawner spawner = FindObjectOfType(typeof(VehicleSpawner)) as VehicleSpawner;
                    if (spawner != null)
                        spawner.Vehicle.CreateEngineExplosionEffect();
                    return;
                case "fire":
                    // Like "explode", this does nothing when no VehicleSpawner is found.
                    VehicleSpawner spawner2 = FindObjectOfType(typeof(VehicleSpawner)) as VehicleSpawner;
                    if (spawner2 != null)
                        spawner2.Vehicle.BeginEngineFireEffect();
                    return;
                case "testlaunchmarket":
                    UISystem.Instance.NavigateTo("RequestRatingDialog");
                    return;
                case "testofferpromo":
                    UISystem.Instance.NavigateTo("OfferPromoDialog");
                    return;
                
            }
        }

        base.ProcessMessage(sender, message);
    }


    public override void UpdateUI(float deltaTime) {
        base.UpdateUI(deltaTime);
    }


    protected override void OnShow() {
        UpdateTotalCoins();
        base.OnShow();
    }

    protected override void OnHide() {
        // The modal listener is cleared before base hiding runs.
        UISystem.Instance.ModalListner = null;
        base.OnHide();
    }
}
