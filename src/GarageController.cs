/*
 * Runs a garage screen where the player browses vehicles, wheels, engines and panel kits for the
 * selected vehicle, buys them with coins and raises their upgrade levels. OnShow restores the last
 * category and the per-category item index from the GameDatabase, builds one button per category,
 * then fills the list selector with that category's parts. Each time the selector reports a new
 * item, that part becomes current and CreateCurrentItem rebuilds its button, price and upgrade
 * controls. Button presses reach ProcessMessage, which buys, upgrades or equips the current part
 * by writing database keys built from its PurchaseKey, then rebuilds the item and respawns the
 * vehicle so the stat meters follow. categoryItems and currentItemIndex are the state shared by
 * every step.
 */
using UnityEngine;
using GarviRio;
using GarviRio.UI;
using System.Collections.Generic;
using System.Linq;

public class GarageController : UIController
{
    /// <summary>
    /// ProcessMessage compares these strings against a button's onPressedMessage, and
    /// CreateCurrentItem assigns them to the item, price and upgrade buttons, so both sides must
    /// match exactly, including case.
    /// </summary>
    const string categorySelectedMessage = "categoryselected";
    const string itemSelectedMessage = "itemSelected";
    const string requestItemPurchaseMessage = "requestItemPurchase";
    const string itemPurchasedMessage = "itemPurchased";
    const string itemUpgradedMessage = "itemUpgraded";
    const string insufficientFundsMessage = "insufficientFunds";
    /// <summary>
    /// These keys persist the last category index and the int array of last item indices, so the
    /// screen reopens where it was left.
    /// </summary>
    const string lastShownItemIndexKey = "GarageController_LastShownItem";
    const string lastShownCategoryIndexKey = "GarageController_LastShownCategory";
    public string onPurchaseSound = "cashTill";
    public string onPurchaseVehicleSound = "CarPurchase";
    public CameraWarpPoint cameraWarpPoint;
    public VehicleSpawner spawner;
    public UIElement totalCoins;
    public UIButton currentItemUpgradeElement;
    public UISegmentMeter currentItemUpgradeMeter;
    public UIElement upgradeText;
    public UIElement upgradePrice;
    public UIListSelector upgradeItemSelector;
    public UISegmentMeter carHandlingMeter;
    public UISegmentMeter carPowerMeter;
    public UISegmentMeter carGripMeter;
    float categoryButtonsY = 8.5f;
    float categoryButtonsWidth = 14.0f;
    /// <summary>
    /// These four arrays are parallel and indexed by currentCategoryIndex. Their order must match
    /// the allCategoryItems array built in CreateCategoryOptions (vehicles, wheels, engines, panel
    /// kits). Category buttons are named from categoryNames, so a press maps back to its index by
    /// name.
    /// </summary>
    string[] categoryNames = new string[] 
    {
        "Car",
        "Wheels",
        "Engine",
        "Panel Kit"
    };
    /// <summary>
    /// Each entry gets an "On" or "Off" suffix to form the category button's sprite frame names.
    /// </summary>
    string[] categoryButtonFameNames = new string[]
    {
        "Car",
        "Wheel",
        "Engine",
        "Paint"
    };
    /// <summary>
    /// Each entry is the lit-segment sprite for the upgrade meter in that category; the empty entry
    /// makes CreateCurrentItem hide the meter.
    /// </summary>
    string[] categoryUpgradeOnNames = new string[]
    {
        "Upgrade_onhandling",
        "Upgrade_ongrip",
        "Upgrade_onpower",
        string.Empty
    };
    /// <summary>
    /// ApplyCurrentItem treats "Car" as a vehicle switch and stores every other type under
    /// vehicleName + type; choosing a wheel for a vehicle named Buggy writes the wheel's name under
    /// "BuggyWheel".
    /// </summary>
    string[] categoryPartTypes = new string[]
    {
        "Car",
        "Wheel",
        "Engine",
        "PanelKit"
    };
    int currentCategoryIndex = 0;
    int currentItemIndex = 0;
    /// <summary>
    /// This holds one remembered item index per category, and it is written to the database on
    /// every highlight change.
    /// </summary>
    int[] lastShownItemIndex = new int[4];
    UIButton[] categoryButtons;
    Transform categoryButtonsParent;
    /// <summary>
    /// These are the parts listed for the current category; they are null after
    /// CreateCategoryOptions fails.
    /// </summary>
    List<VehicleParts.Part> categoryItems;
    UIElement currentItemButton;
    UIButton currentItemPriceElement;
    UIElement currentItemTitleElement;

    /// <summary>
    /// Only senders whose exact type is UIButton are handled here, and the switch keys on the
    /// button's onPressedMessage rather than on the message argument. Non-button senders and
    /// unmatched messages fall through to the base controller.
    /// </summary>
    public override void ProcessMessage(UIElement sender, string message)
    {
        GameDatabase database = GameDatabase.Instance;
        if (sender.GetType() == typeof(UIButton))
        {
            UIButton button = (UIButton)sender;
            string newmessage = button.onPressedMessage;
            string value = button.gameDatabaseValue;
            string key = button.gameDatabaseKey;
            // This is read before the switch for every button; with no current item (an empty or
            // failed category list) it is null, and buttons that don't use it still work.
            VehicleParts.Part selectedPart = categoryItems == null ? null : categoryItems.ElementAtOrDefault(currentItemIndex);

            switch (button.onPressedMessage)
            {
                case categorySelectedMessage:
                    // CreateCategoryButtons names each category button after categoryNames, so
                    // IndexOf on the sender's name recovers the category index.
                    currentCategoryIndex = categoryNames.ToList().IndexOf(sender.name);
                    CreateCategoryOptions();
                    return;
                case itemSelectedMessage:
                    ApplyCurrentItem();
                    return;
                case requestItemPurchaseMessage:
                    // This only opens the confirm dialog. The purchase itself happens when the
                    // dialog's "OK" press arrives as a separate message and reads the same current
                    // part.
                    MainMenuController.ShowConfirmDialog("Would you like to purchase " + selectedPart.name + "?", selectedPart.cost);
                    return;
                case itemUpgradedMessage:
                    // The next level is stored before the coins are subtracted, and the cost is
                    // charged for that new level. With cost 2000, 4 increments and stored level 1,
                    // the new level is 2 and the charge is (2000 / 4) * 2 = 1000.
                    string upgradeKey = selectedPart.PurchaseKey + "_UpgradeLevel";
                    int upgradeLevel = database.GetValue<int>(upgradeKey) + 1;
                    int upgradeCost = GetUpgradeCost(selectedPart, upgradeLevel);
                    database.SetValue(upgradeKey, upgradeLevel);
                    // No funds check is made here, because CreateCurrentItem assigns itemUpgraded
                    // only when totalCoins covers the next level's cost and assigns
                    // insufficientFunds otherwise.
                    CoinsManager.SubtractCoins(upgradeCost);
                    UpdateTotalCoins();
                    ApplyCurrentItem();
                    if (!string.IsNullOrEmpty(onPurchaseSound))
                    {
                        SoundManager.Instance.PlaySound(onPurchaseSound);
                    }
                    return;
                // The confirm dialog's OK marks the part purchased, charges its cost, seeds
                // upgrade level 0 for upgradable parts, and equips it through ApplyCurrentItem
                // before saving.
                case "OK":
                    MainMenuController.HideConfirmDialog();
                    database.SetValue(selectedPart.PurchaseKey + "_Purchased", true);
                    CoinsManager.SubtractCoins(selectedPart.cost);
                    if (selectedPart.increments > 0)
                    {
                        database.SetValue(selectedPart.PurchaseKey + "_UpgradeLevel", 0);
                    }
                    UpdateTotalCoins();
                    ApplyCurrentItem();
                    string soundToPlay = onPurchaseSound;
                    // This check uses the exact type, so a vehicle purchase plays the vehicle
                    // sound instead of the till sound.
                    if (selectedPart.GetType() == typeof(VehicleParts.VehicleSetup))
                    {
                        soundToPlay = onPurchaseVehicleSound;
                    }
                    if (!string.IsNullOrEmpty(soundToPlay))
                    {
                        SoundManager.Instance.PlaySound(soundToPlay);
                    }
                    GameDatabase.Instance.Save();
                    return;
                case insufficientFundsMessage:
                    MainMenuController.ShowInsufficientFundsDialog();
                    return;
                // Both dialogs are hidden, because either of them may be the one that sent Cancel.
                case "Cancel":
                    MainMenuController.HideConfirmDialog();
                    MainMenuController.HideInsufficientFundsDialog();
                    return;
            }
        }
        base.ProcessMessage(sender, message);
    }

    public override void UpdateUI(float deltaTime)
    {
        base.UpdateUI(deltaTime);
    }

    /// <summary>
    /// The category index and item indices must be restored before the category list is built,
    /// because CreateCategoryOptions reads them. When a stored value is missing, it falls back to
    /// the first category and to zeros.
    /// </summary>
    protected override void OnShow()
    {
        UISystem.Instance.ModalListner = this;
        MainMenuController.RefreshAdmobStatus(true);
        Camera.main.GetComponent<CameraWarpController>().WarpToPoint(cameraWarpPoint);
        if (!GameDatabase.Instance.TryGetValue<int>(lastShownCategoryIndexKey, out currentCategoryIndex))
        {
            currentCategoryIndex = 0;
        }
        if (!GameDatabase.Instance.TryGetValue<int[]>(lastShownItemIndexKey, out lastShownItemIndex))
        {
            lastShownItemIndex = new int[4];
        }
        currentItemIndex = lastShownItemIndex[currentCategoryIndex];
        // This handler is added on every show and removed in OnHide.
        upgradeItemSelector.OnNewItemGenerated += new UIListSelector.ListSelectorHandler(upgradeItemSelector_OnNewItemGenerated);
        // Buttons come before options, because CreateCategoryOptions loops over categoryButtons to
        // set their frames.
        CreateCategoryButtons();
        CreateCategoryOptions();
        UpdateTotalCoins();
        GenerateVehicleStats();
        UISystem.Instance.RefreshChildren();
        base.OnShow();
    }

    /// <summary>
    /// The selector passes the part it now shows; its position in categoryItems becomes the current
    /// index and is remembered for this category before the item display is rebuilt.
    /// </summary>
    void upgradeItemSelector_OnNewItemGenerated(object listItem, UIListSelector.ListSelectorEventArgs e)
    {
        VehicleParts.Part highlightedItem = listItem as VehicleParts.Part;
        currentItemIndex = categoryItems.IndexOf(highlightedItem);
        lastShownItemIndex[currentCategoryIndex] = currentItemIndex;
        GameDatabase.Instance.SetValue(lastShownItemIndexKey, lastShownItemIndex);
        CreateCurrentItem();
    }

    protected override void OnHide()
    {
        UISystem.Instance.ModalListner = null;
        upgradeItemSelector.OnNewItemGenerated -= upgradeItemSelector_OnNewItemGenerated;
        base.OnHide();
    }

    /// <summary>
    /// The database is saved before the respawn, and the meters are regenerated afterwards so they
    /// read the spawner's current vehicle definition.
    /// </summary>
    protected void RespawnVehicle()
    {
        GameDatabase.Instance.Save();
        spawner.Respawn();
        GenerateVehicleStats();
    }

    private void UpdateTotalCoins()
    {
        // The total gets the same "~" prefix as the other price texts on this screen.
        totalCoins.TextValue = "~" + CoinsManager.GetTotalCoins().ToString();
    }

    /// <summary>
    /// Each meter is optional and is skipped when unassigned. Values are scaled by 100 and rounded
    /// to integers before being passed with a third argument of 100.
    /// </summary>
    private void GenerateVehicleStats()
    {
        if (carHandlingMeter != null)
        {
            VehicleParts.VehicleSetup vehicleDef = spawner.VehicleDefinition.setupInfo;
            float upgradedHandling = VehicleParts.CalculateUpgradedParam(vehicleDef, vehicleDef.handling, vehicleDef.maxHandling);
            float maxHandling = vehicleDef.maxHandling;
            carHandlingMeter.SetValue(Mathf.RoundToInt(upgradedHandling * 100.0f), Mathf.RoundToInt(maxHandling * 100.0f), 100);
        }
        if (carPowerMeter != null)
        {
            VehicleParts.Engine engine = spawner.VehicleDefinition.engine;
            float upgradedTorque = VehicleParts.CalculateUpgradedParam(engine, engine.torque, engine.maxTorque);
            float upgradedSpeed = VehicleParts.CalculateUpgradedParam(engine, engine.speed, engine.maxSpeed);
            // Power averages torque over 300 and speed over 85; torque 150 and speed 85 give (0.5
            // + 1.0) / 2 = 0.75, shown as 75.
            float upgradedPower = (upgradedTorque / 300.0f + upgradedSpeed / 85.0f) / 2.0f;
            float maxPower = (engine.maxTorque / 300.0f + engine.maxSpeed / 85.0f) / 2.0f;
            carPowerMeter.SetValue(Mathf.RoundToInt(upgradedPower * 100.0f), Mathf.RoundToInt(maxPower * 100.0f), 100);
        }
        if (carGripMeter != null)
        {
            VehicleParts.Wheel wheel = spawner.VehicleDefinition.wheelFront;
            float upgradedGrip = VehicleParts.CalculateUpgradedParam(wheel, wheel.grip, wheel.maxGrip);
            float maxGrip = wheel.maxGrip;
            carGripMeter.SetValue(Mathf.RoundToInt(upgradedGrip * 100.0f), Mathf.RoundToInt(maxGrip * 100.0f), 100);
        }
    }

    /// <summary>
    /// This rebuilds the category row from scratch, destroying any earlier parent first so repeated
    /// shows do not stack buttons. Each button is a clone of the hidden CategoryTemplate element
    /// under a fresh "Categories" parent.
    /// </summary>
    private void CreateCategoryButtons()
    {
        if (categoryButtonsParent != null)
        {
            DestroyImmediate(categoryButtonsParent.gameObject);
        }
        categoryButtonsParent = new GameObject("Categories", new System.Type [] { typeof(UIElement) } ).transform;
        categoryButtonsParent.parent = this.transform;
        UIElement categoryButtonsParentElement = categoryButtonsParent.GetComponent<UIElement>();
        categoryButtonsParent.transform.position = new Vector3(-8.0f, categoryButtonsY, 0.0f);
        categoryButtonsParentElement.InitUI();
        categoryButtonsParentElement.Show();
        categoryButtons = new UIButton[categoryNames.Length];
        Transform categoryTemplate = UISystem.Instance.GetElement("CategoryTemplate").transform;
        // The template itself stays hidden, and only the clones are shown.
        categoryTemplate.GetComponent<UIElement>().RequestHide();

        // Buttons start at minus half the row width and step by width / count + 2 / 1.5. With a
        // width of 14 and four categories the step is 3.5 + 1.333 = 4.833, giving x values of -7,
        // -2.167, 2.667 and 7.5.
        float xPos = -(categoryButtonsWidth * 0.5f);
        for (int i = 0; i < categoryNames.Length; i++)
        {
            GameObject newButtonObject = Instantiate(categoryTemplate.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
            UIButton newButton = newButtonObject.GetComponent<UIButton>();
            newButtonObject.transform.parent = categoryButtonsParent;
            // ProcessMessage relies on this name to find the category index.
            newButtonObject.name = categoryNames[i];
            newButton.transform.localPosition = new Vector3(xPos, 0.0f, 0.0f);
            newButton.frameName = categoryButtonFameNames[i] + "Off";
            newButton.frameNamePressed = categoryButtonFameNames[i] + "On";
            newButton.maintainFrameAspect = true;
            newButton.onPressedMessage = categorySelectedMessage;
            newButton.InitUI();
            newButton.Show();
            categoryButtons[i] = newButton;
            xPos += categoryButtonsWidth / (float)categoryNames.Length + (2.0f / 1.5f);
        }
    }

    /// <summary>
    /// This persists the current category, restores its item index and looks up the selected
    /// vehicle's level. It builds all four candidate lists, keeps the current category's list and
    /// hands it to the selector. It then refreshes every category button's frames.
    /// </summary>
    private void CreateCategoryOptions()
    {
        GameDatabase database = GameDatabase.Instance;
        try
        {
            database.SetValue(lastShownCategoryIndexKey, currentCategoryIndex);
            currentItemIndex = lastShownItemIndex[currentCategoryIndex];
            string vehicleName = database.GetValue<string>("SelectedVehicle");
            // If no vehicle matches SelectedVehicle, setup is null, and the catch below clears the
            // list and logs the error.
            VehicleParts.VehicleSetup setup = VehicleParts.Instance.vehicles.Where(v => 
            {
                return v.name == vehicleName;
            }).FirstOrDefault();
            int selectedVehicleLevel = setup.level;
            // When availableEngines is null, every engine is listed with no level filter.
            // Otherwise an engine must match the vehicle level and be named in that list. Wheels
            // are filtered by level only, panel kits by level and by availablePanelKits, and
            // vehicles are not filtered.
            bool allAvailableEngines = setup.availableEngines == null;
            Debug.Log("Generating item list for level " + selectedVehicleLevel + " vehicle");
            List<VehicleParts.Part>[] allCategoryItems = new List<VehicleParts.Part>[]
            {
                VehicleParts.Instance.vehicles.Select(p => p as VehicleParts.Part).ToList(),
                VehicleParts.Instance.wheels.Where(p => selectedVehicleLevel == p.level).Select(p => p as VehicleParts.Part).ToList(),
                VehicleParts.Instance.engines.Where<VehicleParts.Engine>(p => 
                { 
                    return allAvailableEngines || (selectedVehicleLevel == p.level && setup.availableEngines.Contains(p.name)); 
                }).Select(p => p as VehicleParts.Part).ToList(),
                VehicleParts.Instance.panelKits.Where(p => selectedVehicleLevel == p.level && setup.availablePanelKits.Contains(p.name)).Select(p => p as VehicleParts.Part).ToList(),
            };
            categoryItems = allCategoryItems[currentCategoryIndex];
            // The selector starts at the index remembered for this category.
            upgradeItemSelector.CreateItemList(categoryItems.Select(l => l as object).ToList(), lastShownItemIndex[currentCategoryIndex]);
            Debug.Log("Item list length = " + categoryItems.Count.ToString());

            for (int i = 0; i < categoryButtons.Length; i++)
            {
                UIButton button = categoryButtons[i];
                // The active category shows its On frame in both states and cannot be pressed, so
                // reselecting it does nothing. The other categories return to Off and become
                // pressable again.
                if (i == currentCategoryIndex)
                {
                    button.frameName = categoryButtonFameNames[i] + "On";
                    button.frameNamePressed = categoryButtonFameNames[i] + "On";
                    button.PressEnabled = false;
                    button.CreateFrameSprites(categoryButtonFameNames[i] + "On");
                }
                else
                {
                    button.frameName = categoryButtonFameNames[i] + "Off";
                    button.frameNamePressed = categoryButtonFameNames[i] + "On";
                    button.PressEnabled = true;
                    button.UpdatePressedFrameSprite(false, true);
                }
            }
        }
        catch (System.Exception ex)
        {
            // No list stands for this category, so nothing is applied under its keys.
            categoryItems = null;
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// This rebuilds the single item button under the selector from the hidden GarageItemTemplate
    /// and fills in the title and price. It decides what a press does: equip when the part is owned
    /// or free, ask to buy when it is affordable, and show the funds dialog otherwise. It then
    /// configures the upgrade controls.
    /// </summary>
    void CreateCurrentItem()
    {
        // The previous button is destroyed before the early return, so no stale item remains when
        // the list is empty or missing.
        if (currentItemButton != null)
        {
            DestroyImmediate(currentItemButton.gameObject);
        }
        if (categoryItems == null || categoryItems[currentItemIndex] == null)
        {
            return;
        }
        VehicleParts.Part itemDef = categoryItems[currentItemIndex];
        Transform uiTemplate = UISystem.Instance.GetElement("GarageItemTemplate").transform;
        uiTemplate.GetComponent<UIElement>().RequestHide();
        GameObject newItemObject = Instantiate(uiTemplate.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
        UIButton newItemElement = newItemObject.GetComponent<UIButton>();
        newItemObject.transform.parent = upgradeItemSelector.transform;
        newItemObject.name = itemDef.name;
        newItemObject.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
        newItemElement.frameName = itemDef.icon;
        newItemElement.frameNamePressed = string.Empty;
        newItemElement.maintainFrameAspect = true;
        newItemElement.onPressedMessage = itemSelectedMessage;
        newItemElement.InitUI();
        newItemElement.Show();

        // ItemPrice and ItemTitle are looked up by child name under the selector on every call.
        currentItemPriceElement = upgradeItemSelector.transform.FindChild("ItemPrice").GetComponent<UIButton>();
        currentItemTitleElement = upgradeItemSelector.transform.FindChild("ItemTitle").GetComponent<UIElement>();
        int totalCoins = 0;
        currentItemTitleElement.TextValue = itemDef.name;
        // If reading the coins fails, the error is logged and totalCoins stays 0, so every priced
        // item shows as unaffordable.
        try
        {
            totalCoins = CoinsManager.GetTotalCoins();
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
        bool purchased;
        // A free part counts as owned. Otherwise any stored _Purchased entry makes TryGetValue
        // succeed, and purchased is then forced to true.
        if (itemDef.cost == 0 || GameDatabase.Instance.TryGetValue<bool>(itemDef.PurchaseKey + "_Purchased", out purchased))
        {
            purchased = true;
            currentItemPriceElement.TextValue = string.Empty;
            newItemElement.onPressedMessage = itemSelectedMessage;
            currentItemPriceElement.onPressedMessage = itemSelectedMessage;
        }
        else
        {
            purchased = false;
            currentItemPriceElement.TextValue = "~ " + itemDef.cost.ToString();
            if (totalCoins >= itemDef.cost)
            {
                newItemElement.onPressedMessage = requestItemPurchaseMessage;
                currentItemPriceElement.onPressedMessage = requestItemPurchaseMessage;
            }
            else
            {
                newItemElement.onPressedMessage = insufficientFundsMessage;
                currentItemPriceElement.onPressedMessage = insufficientFundsMessage;
            }
        }
        GenerateItemPreview(newItemElement, purchased);
        currentItemButton = newItemElement;
        // Upgrade controls appear only for owned parts with increments and only when the upgrade
        // element is assigned; a missing level key is seeded with 0.
        if (purchased && itemDef.increments > 0 && currentItemUpgradeElement != null)
        {
            string upgradeKey = itemDef.PurchaseKey + "_UpgradeLevel";
            int upgradeLevel = 0;
            if (!GameDatabase.Instance.TryGetValue<int>(upgradeKey, out upgradeLevel))
            {
                GameDatabase.Instance.SetValue(upgradeKey, 0);
                upgradeLevel = 0;
            }
            // The price shown is for the next level, matching what the itemUpgraded case charges.
            int upgradeCost = GetUpgradeCost(itemDef, upgradeLevel + 1);
            if (upgradePrice != null)
            {
                upgradePrice.TextValue = "~" + upgradeCost.ToString();
            }
            // Once the level reaches increments, the upgrade button, text and price are hidden and
            // the button stops sending messages.
            if (upgradeLevel < itemDef.increments)
            {
                currentItemUpgradeElement.PressEnabled = true;
                if (totalCoins >= upgradeCost)
                {
                    currentItemUpgradeElement.onPressedMessage = itemUpgradedMessage;
                }
                else
                {
                    currentItemUpgradeElement.onPressedMessage = insufficientFundsMessage;
                }
                if (currentItemUpgradeElement.IsHidden)
                {
                    currentItemUpgradeElement.Show();
                }
                if (upgradeText != null && upgradeText.IsHidden)
                {
                    upgradeText.Show();
                }
                if (upgradePrice != null && upgradePrice.IsHidden)
                {
                    upgradePrice.Show();
                }
            }
            else
            {
                currentItemUpgradeElement.PressEnabled = false;
                currentItemUpgradeElement.onPressedMessage = string.Empty;
                currentItemUpgradeElement.RequestHide();
                if (upgradeText != null)
                {
                    upgradeText.RequestHide();
                }
                if (upgradePrice != null)
                {
                    upgradePrice.RequestHide();
                }
            }
            if (currentItemUpgradeMeter != null)
            {
                string segmentMeterName = categoryUpgradeOnNames[currentCategoryIndex];
                if (string.IsNullOrEmpty(segmentMeterName))
                {
                    currentItemUpgradeMeter.RequestHide();
                }
                else
                {
                    currentItemUpgradeMeter.spriteNameOn = segmentMeterName;
                    // The meter lights upgradeLevel of the part's increments segments.
                    currentItemUpgradeMeter.SetValue(upgradeLevel, 0, itemDef.increments);
                    currentItemUpgradeMeter.Show();
                }
            }
        }
        else
        {
            if (currentItemUpgradeElement != null)
            {
                currentItemUpgradeElement.RequestHide();
            }
            if (currentItemUpgradeMeter != null)
            {
                currentItemUpgradeMeter.RequestHide();
            }
            if (upgradeText != null)
            {
                upgradeText.RequestHide();
            }
            if (upgradePrice != null)
            {
                upgradePrice.RequestHide();
            }
        }
    }

    /// <summary>
    /// The Car category switches SelectedVehicle and loads that vehicle's defaults, and picking the
    /// already selected vehicle writes nothing. Other categories store the part name under
    /// vehicleName + type. No ownership check is made here, because callers reach it only for owned
    /// parts or right after a purchase.
    /// </summary>
    void ApplyCurrentItem()
    {
        GameDatabase database = GameDatabase.Instance;
        VehicleParts.Part itemDef = categoryItems[currentItemIndex];
        string itemType = categoryPartTypes[currentCategoryIndex];
        string itemName = itemDef.name;
        string vehicleName = database.GetValue<string>("SelectedVehicle");
        if (itemType == "Car")
        {
            VehicleParts.VehicleSetup setup = itemDef as VehicleParts.VehicleSetup;
            if (vehicleName != itemName)
            {
                vehicleName = itemName;
                database.SetValue("SelectedVehicle", itemName);
                VehicleParts.Instance.LoadDefaultsForVehicle(vehicleName);
            }
        }
        else
        {
            database.SetValue(vehicleName + itemType, itemName);
        }
        CreateCurrentItem();
        RespawnVehicle();
    }

    /// <summary>
    /// The base cost has a floor of 1000 and is split evenly over the increments with integer
    /// division, then multiplied by the level. With cost 600, 3 increments and level 1, the base
    /// rises to 1000 and the result is 1000 / 3 * 1 = 333.
    /// </summary>
    private int GetUpgradeCost(VehicleParts.Part itemDef, int upgradeLevel)
    {
        int cost = itemDef.cost;
        if (cost < 1000)
        {
            cost = 1000;
        }
        return (cost / itemDef.increments) * upgradeLevel;
    }

    private void GenerateItemPreview(UIButton button, bool purchased)
    {
        // Unowned parts are drawn at 70% alpha.
        if (!purchased)
        {
            button.SetFrameTint(new Color(1.0f, 1.0f, 1.0f, 0.7f));
        }
        else
        {
            button.SetFrameTint(Color.white);
        }
    }
}
