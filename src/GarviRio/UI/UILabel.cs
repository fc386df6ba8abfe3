/*
 * A label whose text is refreshed every frame from GameDatabase, before base updating. This
 * happens only when gameDatabaseKey is non-empty and the database instance exists.
 */
using GarviRio;

using UnityEngine;

namespace GarviRio.UI
{
public class UILabel : UIElement
{
    public string gameDatabaseKey;

    public override void InitUI()
    {
        base.InitUI();
    }

    public override void UpdateUI(float deltaTime)
    {
        // Update Text
        if (GameDatabase.Instance != null &&
            !string.IsNullOrEmpty(gameDatabaseKey))
        {
            TextValue = GameDatabase.Instance.GetValue<string>(gameDatabaseKey);
        }

        // Base
        base.UpdateUI(deltaTime);
    }
};
};
