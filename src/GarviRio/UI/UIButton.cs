using GarviRio;

using UnityEngine;

using GarviRio.Sprite;

namespace GarviRio.UI
{
/// <summary>
/// A press on its frame activates it; when the activation effects end it sends "OnButtonPressed"
/// up to its controller, which reads onPressedMessage and the database key and value.
/// </summary>
public class UIButton : UIElement
{
    public string onPressedMessage = string.Empty;
    public string gameDatabaseKey = string.Empty;
    public string gameDatabaseValue = string.Empty;

    private bool pressEnabled = true;
    public bool PressEnabled
    {
        set { pressEnabled = value; }
    }

    public override bool ProcessInput(InputManager.Touch touch)
    {
        if (pressEnabled &&
            IsIdle &&
            IsTouched(touch))
        {
            UpdatePressedFrameSprite(true);
            Activate();
            return true;
        }
        return base.ProcessInput(touch);
    }

    protected override void OnActivateFinished()
    {
        UpdatePressedFrameSprite(false);
        ProcessMessage(this, "OnButtonPressed");
        base.OnActivateFinished();
    }

    public void SetFrameTint(Color tint)
    {
        WorldSprite frame = GetComponent<WorldSprite>();
        if (frame == null)
        {
            return;
        }
        frame.vertColors = new Color[] {tint, tint, tint, tint};
        if (frame.Sprite != null)
        {
            frame.CreateQuadMesh(frame.Sprite);
        }
    }
};
};
