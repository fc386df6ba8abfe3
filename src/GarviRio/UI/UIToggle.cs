/*
 * A toggle that flips a bool, optionally mirrored in GameDatabase under gameDatabaseKey. A touch
 * sets a pressed flag and starts a 0.25 second lockout. The next UpdateUI plays the on or off
 * sound and calls Activate. Only when activation finishes does ProcessPress flip toggleState,
 * update the sprite, store the value and send OnToggleOn or OnToggleOff. OnShow reloads the state
 * from the database and refreshes the sprite.
 */
using GarviRio;

using UnityEngine;

using GarviRio.Sprite;

namespace GarviRio.UI
{
public class UIToggle : UIElement
{
    public string gameDatabaseKey;

    public bool toggleState = false;

    public string onToggleOnSound;
    public string onToggleOffSound;

    public bool setDBValOnPressed = true;

    private float toggleTimer;

    protected bool _pressed;
    public bool Pressed
    {
        get { return _pressed; }
    }

    public override void InitUI()
    {
        _pressed = false;
        base.InitUI();
    }

    protected override void OnShow()
    {
        // setDBValOnPressed controls both loading the state here and saving it in ProcessPress.
        if (setDBValOnPressed)
        {
            if (GameDatabase.Instance != null &&
                !string.IsNullOrEmpty(gameDatabaseKey))
            {
                toggleState = false;
                GameDatabase.Instance.TryGetValue(gameDatabaseKey, out toggleState);
                UpdatePressedFrameSprite(toggleState, true);
            }
        }

        toggleTimer = 0.0f;
        _pressed = false;

        CreateChildSpritesFromText(text);

        ChangeState(Showing);
    }

    public override bool ProcessInput(InputManager.Touch touch)
    {
        // While toggleTimer is positive, further touches fall through to the base, so repeated
        // taps within 0.25 seconds toggle only once.
        if (toggleTimer <= 0.0f &&
            IsTouched(touch))
        {
            _pressed = true;
            toggleTimer = 0.25f;
            return true;
        }
        return base.ProcessInput(touch);
    }

    protected void ProcessPress()
    {
        _pressed = false;
        toggleState = !toggleState;
        UpdatePressedFrameSprite(toggleState);

        if (setDBValOnPressed)
        {
            if (GameDatabase.Instance != null &&
                !string.IsNullOrEmpty(gameDatabaseKey))
            {
                GameDatabase.Instance.SetValue(gameDatabaseKey, toggleState);
            }
        }


        if (toggleState)
        {
            ProcessMessage(this, "OnToggleOn");
        }
        else
        {
            ProcessMessage(this, "OnToggleOff");
        }
    }

    public override void UpdateUI(float deltaTime)
    {
        // Timer
        if (toggleTimer > 0.0f)
        {
            toggleTimer -= deltaTime;
        }

        // Do Pressed
        if (_pressed)
        {
            // The flag is cleared before the sound and Activate, so each press triggers them once.
            _pressed = false;
            // toggleState has not flipped yet, since ProcessPress runs after activation, so a
            // toggle that is off now turns on.
            if (!toggleState &&
                SoundManager.Instance != null)
            {
                // A sound name is played only if it is longer than two characters.
                if (onToggleOnSound != null &&
                    onToggleOnSound.Length > 2)
                {
                    SoundManager.Instance.PlaySound(onToggleOnSound);
                }
            }
            else
            {
                if (SoundManager.Instance != null &&
                    onToggleOffSound != null &&
                    onToggleOffSound.Length > 2)
                {
                    SoundManager.Instance.PlaySound(onToggleOffSound);
                }
            }
            Activate();
        }

        base.UpdateUI(deltaTime);
    }

    protected override void OnActivateFinished()
    {
        // The flip happens here rather than on touch, so toggleState changes only once activation
        // has finished.
        ProcessPress();
        base.OnActivateFinished();
    }
};
};
