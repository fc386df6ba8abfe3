/*
 * A button that reports being held instead of reacting to taps. ProcessInput never consumes a
 * touch, and each UpdateUI polls IsHeld while the element is visible and sets the pressed sprite
 * to match. The held flag is cleared each time the button is shown.
 */
using GarviRio;

using UnityEngine;

using GarviRio.Sprite;

namespace GarviRio.UI
{
public class UIRepeatButton : UIElement
{
    private bool _held;
    public bool ButtonHeld
    {
        get { return _held; }
    }

    public override void InitUI()
    {
        base.InitUI();
    }

    protected override void OnShow()
    {
        _held = false;
        base.OnShow();
    }

    public override bool ProcessInput(InputManager.Touch touch)
    {
        return false;
    }

    public override void UpdateUI(float deltaTime)
    {
        // Update
        if (!IsHidden)
        {
            _held = IsHeld();
        }

        // Update Sprites
        UpdatePressedFrameSprite(_held);

        // Base
        base.UpdateUI(deltaTime);
    }
};
};
