/*
 * Gives each UI element a five-state lifecycle, a frame sprite and one sprite per text glyph.
 * UISystem's Start calls InitUI, and its Update calls UpdateUI each frame while the element is not
 * hidden. UpdateUI ticks a state machine that is built on first use. Its showing, activating and
 * hiding states begin an effect list on entry and move on once every effect in it reports
 * finished. Show and RequestHide walk the nearest child elements recursively, so a whole subtree
 * changes state together. Messages go up the transform hierarchy, and touch tests use the frame's
 * rectangle on screen.
 */
using System.Collections.Generic;

using GarviRio;
using GarviRio.Font;
using GarviRio.Sprite;

using UnityEngine;

namespace GarviRio.UI
{
/// <summary>
/// Base of every UI element. It moves between Hidden, Showing, Idle, Activating and Hiding, running
/// its effect lists on the way, draws its frame sprite (frameName) and its text sprites (TextValue in
/// the font fontName), and passes messages up to its parent element.
/// </summary>
public class UIElement : MonoBehaviour
{
    // Frame
    public string frameName = string.Empty;
    /// <summary>
    /// Used in place of frameName while pressed; if left empty, the pressed frame stays frameName.
    /// </summary>
    public string frameNamePressed = string.Empty;
    /// <summary>
    /// Copied to the frame WorldSprite's maintainAspectRatio on every CreateFrameSprites call.
    /// </summary>
    public bool maintainFrameAspect = false;

    // Text
    public string text = string.Empty;
    public string fontName = string.Empty;
    /// <summary>
    /// Set as the scale of every glyph sprite before its mesh is built.
    /// </summary>
    public float fontScale = 1.0f;
    /// <summary>
    /// Zero or less turns wrapping off; otherwise a line breaks only at a space that takes the pen
    /// past this width, measured in the element's local units.
    /// </summary>
    public float wordWrapWidth = 0.0f;

    // Effects
    public List<UIEffect> showEffects = new List<UIEffect>();
    public List<UIEffect> hideEffects = new List<UIEffect>();
    /// <summary>
    /// Each list is begun as a whole when its state is entered, and the next state waits for the
    /// slowest effect in it.
    /// </summary>
    public List<UIEffect> activateEffects = new List<UIEffect>();

    /// <summary>
    /// Show on the parent element shows this one too; elements that code shows itself turn it off.
    /// Hiding the parent always hides this one.
    /// </summary>
    public bool showWithParent = true;

    /// <summary>
    /// After InitUI this is a list, possibly empty; DestroyTextSprites sets it back to null, and
    /// the TextValue setter rebuilds sprites only while it is not null.
    /// </summary>
    protected List<WorldSprite> textSprites;

    private bool allowInput = true;
    /// <summary>
    /// The pressed state last drawn, so UpdatePressedFrameSprite rebuilds the frame only when the
    /// state changes.
    /// </summary>
    private bool framePressed;
    private List<UIElement> childElements;
    /// <summary>
    /// The same list object as the effect list that was begun, not a copy.
    /// </summary>
    private List<UIEffect> runningEffects;

    /// <summary>
    /// Built by CreateStates on first use, so every member that reads or changes the state calls it
    /// first; a new element starts hidden.
    /// </summary>
    private FastStateMachine stateMachine;
    private FastStateMachine.State hidden;
    private FastStateMachine.State showing;
    private FastStateMachine.State idle;
    private FastStateMachine.State activating;
    private FastStateMachine.State hiding;

    public bool IsHidden
    {
        get
        {
            CreateStates();
            return stateMachine.CurrentState == hidden;
        }
    }

    public bool IsIdle
    {
        get
        {
            CreateStates();
            return stateMachine.CurrentState == idle;
        }
    }

    public bool AllowInput
    {
        get { return allowInput; }
        set { allowInput = value; }
    }

    /// <summary>
    /// The nearest UIElements below this one, as found by the last RefreshChildElements.
    /// </summary>
    public IEnumerable<UIElement> ChildElements
    {
        get
        {
            if (childElements == null)
            {
                // Filled on first read; later reads return the last refresh, even if children have
                // been added since.
                RefreshChildElements();
            }
            return childElements;
        }
    }

    public virtual string TextValue
    {
        get { return text; }
        set
        {
            // Setting the same string returns here, so the glyph sprites are not rebuilt.
            if (text == value)
            {
                return;
            }
            text = value;
            // Before InitUI the text is only stored; InitUI creates its sprites.
            if (textSprites != null)
            {
                CreateChildSpritesFromText(text);
            }
        }
    }

    protected FastStateMachine.State Showing
    {
        get
        {
            CreateStates();
            return showing;
        }
    }

    public virtual void InitUI()
    {
        RefreshChildElements();
        // Forced because framePressed already starts false, so an unforced call with false would
        // return without drawing the frame.
        UpdatePressedFrameSprite(false, true);
        CreateChildSpritesFromText(text);
    }

    public virtual void UpdateUI(float deltaTime)
    {
        CreateStates();
        // Only showing, activating and hiding were given update callbacks, so only those states
        // advance effects.
        stateMachine.Update(deltaTime);
    }

    /// <summary>
    /// Shows the child elements that show with their parent, then this one through OnShow, so
    /// OnShow can still hide a child it does not want.
    /// </summary>
    public void Show()
    {
        // Refreshed first, so children added since the last walk are shown too.
        RefreshChildElements();
        foreach (UIElement child in childElements)
        {
            // Children already showing or idle are left alone, so their show effects do not
            // restart; children with showWithParent false stay hidden.
            if (child.showWithParent && child.IsHiddenOrHiding)
            {
                child.Show();
            }
        }
        OnShow();
    }

    public void RequestHide()
    {
        // An element that is already hidden or hiding returns here, which also leaves its
        // children's states as they are.
        if (IsHiddenOrHiding)
        {
            return;
        }
        // This element begins hiding before its children do; each child's RequestHide recurses
        // through its own subtree, whatever its showWithParent is.
        OnHide();
        RefreshChildElements();
        foreach (UIElement child in childElements)
        {
            child.RequestHide();
        }
    }

    protected virtual void OnShow()
    {
        ChangeState(Showing);
    }

    protected virtual void OnHide()
    {
        // Needed here because the hiding field is read before ChangeState runs its own
        // CreateStates, and it would still be null otherwise.
        CreateStates();
        ChangeState(hiding);
    }

    protected virtual void OnActivateFinished()
    {
    }

    /// <summary>
    /// Returning false lets UISystem offer the touch to the next element; an override returns true
    /// to stop it there.
    /// </summary>
    public virtual bool ProcessInput(InputManager.Touch touch)
    {
        return false;
    }

    /// <summary>
    /// Passes the message to the nearest UIElement above; controllers handle it there.
    /// </summary>
    public virtual void ProcessMessage(UIElement sender, string message)
    {
        // Skips ancestors without a UIElement and stops at the first one found; if there is none
        // up to the root, the message is dropped.
        for (Transform parent = transform.parent; parent != null; parent = parent.parent)
        {
            UIElement element = parent.GetComponent<UIElement>();
            if (element != null)
            {
                element.ProcessMessage(sender, message);
                return;
            }
        }
    }

    public void RefreshChildElements()
    {
        // A new list, so a refresh replaces the old children and does not add to them.
        childElements = new List<UIElement>();
        AddChildElements(transform);
    }

    private void AddChildElements(Transform parent)
    {
        // Descends only through GameObjects without a UIElement, so for A/B/C where B is a
        // UIElement, A lists B and not C.
        foreach (Transform child in parent)
        {
            UIElement element = child.GetComponent<UIElement>();
            if (element != null)
            {
                childElements.Add(element);
            }
            else
            {
                AddChildElements(child);
            }
        }
    }

    // State
    protected void ChangeState(FastStateMachine.State state)
    {
        CreateStates();
        stateMachine.ChangeState(state);
    }

    /// <summary>
    /// Runs the activation effects; OnActivateFinished follows once they have finished.
    /// </summary>
    protected void Activate()
    {
        // The activating field is read before ChangeState, so the states must already exist.
        CreateStates();
        ChangeState(activating);
    }

    private bool IsHiddenOrHiding
    {
        get
        {
            CreateStates();
            return stateMachine.CurrentState == hidden || stateMachine.CurrentState == hiding;
        }
    }

    private void CreateStates()
    {
        if (stateMachine != null)
        {
            return;
        }
        // The first callback is called on entering the state and the second on each update.
        hidden = new FastStateMachine.State(null, null, null);
        showing = new FastStateMachine.State(OnShowingEnter, OnShowingUpdate, null);
        idle = new FastStateMachine.State(null, null, null);
        activating = new FastStateMachine.State(OnActivatingEnter, OnActivatingUpdate, null);
        hiding = new FastStateMachine.State(OnHidingEnter, OnHidingUpdate, null);
        stateMachine = new FastStateMachine(hidden);
    }

    private void OnShowingEnter()
    {
        BeginEffects(showEffects);
    }

    private void OnShowingUpdate(float deltaTime)
    {
        if (UpdateEffects(deltaTime))
        {
            // An empty or null effect list reports finished on the first update, so the element
            // reaches idle one frame after Show.
            ChangeState(idle);
        }
    }

    private void OnActivatingEnter()
    {
        BeginEffects(activateEffects);
    }

    private void OnActivatingUpdate(float deltaTime)
    {
        if (UpdateEffects(deltaTime))
        {
            // Idle first, so that OnActivateFinished may hide the element.
            ChangeState(idle);
            OnActivateFinished();
        }
    }

    private void OnHidingEnter()
    {
        BeginEffects(hideEffects);
    }

    private void OnHidingUpdate(float deltaTime)
    {
        if (UpdateEffects(deltaTime))
        {
            // Once hidden, UISystem stops calling UpdateUI for this element.
            ChangeState(hidden);
        }
    }

    private void BeginEffects(List<UIEffect> effects)
    {
        runningEffects = effects;
        if (effects != null)
        {
            foreach (UIEffect effect in effects)
            {
                effect.Begin(this);
            }
        }
    }

    /// <summary>
    /// Returns true once every running effect has finished.
    /// </summary>
    private bool UpdateEffects(float deltaTime)
    {
        // Starts true, so a null or empty list counts as finished.
        bool finished = true;
        if (runningEffects != null)
        {
            foreach (UIEffect effect in runningEffects)
            {
                // Effects that have already finished are not updated again; one that finishes
                // during this update counts as finished in the same frame.
                if (!effect.IsFinished())
                {
                    effect.Update(deltaTime);
                    finished = finished && effect.IsFinished();
                }
            }
        }
        return finished;
    }

    // Frame
    protected void UpdatePressedFrameSprite(bool pressed)
    {
        UpdatePressedFrameSprite(pressed, false);
    }

    public void UpdatePressedFrameSprite(bool pressed, bool force)
    {
        if (pressed == framePressed && !force)
        {
            return;
        }
        framePressed = pressed;

        string spriteName = frameName;
        // Without a pressed sprite name, the pressed state falls back to frameName.
        if (pressed && !string.IsNullOrEmpty(frameNamePressed))
        {
            spriteName = frameNamePressed;
        }
        // With no name, no frame is created or changed, and an existing frame keeps its current
        // sprite.
        if (!string.IsNullOrEmpty(spriteName))
        {
            CreateFrameSprites(spriteName);
        }
    }

    /// <summary>
    /// The frame is the WorldSprite on the element's own GameObject; one set up beforehand keeps
    /// its size.
    /// </summary>
    public void CreateFrameSprites(string spriteName)
    {
        // An existing WorldSprite is reused rather than a second one added.
        WorldSprite frame = GetComponent<WorldSprite>();
        if (frame == null)
        {
            frame = gameObject.AddComponent<WorldSprite>();
        }
        frame.maintainAspectRatio = maintainFrameAspect;
        frame.Create(spriteName);
    }

    // Touch
    protected bool IsTouched(InputManager.Touch touch)
    {
        return InputManager.IsTouchWithin(touch, GetScreenRect());
    }

    protected bool IsHeld()
    {
        return InputManager.IsHeldWithin(GetScreenRect());
    }

    /// <summary>
    /// The frame's rectangle on screen, top-left based as InputManager tests it; empty without a
    /// frame.
    /// </summary>
    private Rect GetScreenRect()
    {
        WorldSprite frame = GetComponent<WorldSprite>();
        if (frame == null)
        {
            return new Rect(0, 0, 0, 0);
        }
        Vector3 halfSize = new Vector3(frame.size.x / 2.0f, frame.size.y / 2.0f, 0.0f);
        Vector3 min = Camera.main.WorldToScreenPoint(transform.position - halfSize);
        Vector3 max = Camera.main.WorldToScreenPoint(transform.position + halfSize);
        // Screen y counts up from the bottom, so the top edge is flipped: with a height of 600,
        // min.y 100 and max.y 200, the rect has y 400 and height 100.
        return new Rect(min.x, Screen.height - max.y, max.x - min.x, max.y - min.y);
    }

    // Text
    /// <summary>
    /// One sprite per glyph, laid out from the element's origin to the right as UITimeDisplay does.
    /// </summary>
    public virtual void CreateChildSpritesFromText(string textValue)
    {
        // The old glyphs are destroyed and the list is reset before the font check, so an element
        // with no font ends up with an empty list, not null.
        DestroyTextSprites();
        textSprites = new List<WorldSprite>();

        Font.Font font = null;
        if (!string.IsNullOrEmpty(fontName))
        {
            font = FontManager.Instance.GetFont(fontName);
        }
        if (font == null || string.IsNullOrEmpty(textValue))
        {
            return;
        }

        Vector3 position = Vector3.zero;
        int kerning = -2;
        // This starting factor applies only until the first drawn glyph gives a measured ratio;
        // kerning is added to every advance in font units.
        float scale = 0.033f;

        for (int i = 0; i < textValue.Length; ++i)
        {
            char character = textValue[i];
            Font.Font.Character fontCharacter = font.GetCharacter(character);
            // Characters that the font lacks are skipped without moving the pen.
            if (fontCharacter == null)
            {
                continue;
            }

            // Spaces draw nothing but advance the pen, and this is the only place where wrapping
            // is checked.
            if (character == ' ')
            {
                position.x += (fontCharacter.xAdvance + kerning) * scale;
                if (wordWrapWidth > 0 &&
                    position.x > wordWrapWidth)
                {
                    position.x = 0;
                    // With a lineHeight of 40 and a scale of 0.033, the next line starts 40 × 1.6
                    // × 0.033 ≈ 2.11 units lower.
                    position.y -= (font.lineHeight * 1.6f) * scale;
                }
                continue;
            }
            // A glyph without a sprite is skipped and does not advance the pen.
            if (fontCharacter.sprite == null)
            {
                continue;
            }

            GameObject spriteObject = new GameObject(character.ToString(), new System.Type[] {typeof(WorldSprite)});
            WorldSprite sprite = spriteObject.GetComponent<WorldSprite>();
            spriteObject.transform.parent = this.transform;
            spriteObject.transform.localRotation = Quaternion.identity;
            spriteObject.layer = this.gameObject.layer;
            sprite.scale = fontScale;
            sprite.CreateQuadMesh(fontCharacter.sprite);
            if (fontCharacter.width > 0)
            {
                // Recomputed for each drawn glyph as sprite width over glyph pixel width: a glyph
                // 20 wide drawn 0.66 units wide gives 0.033, which later advances and spaces then
                // use.
                scale = sprite.size.x / fontCharacter.width;
            }

            Vector3 spritePosition = position;
            // The glyph is placed by its centre: half its advance right of the pen, and low enough
            // that its top sits yOffset below a line top that is lineHeight above the pen.
            spritePosition.x += ((float)fontCharacter.xAdvance * scale) / 2.0f;
            spritePosition.y -= sprite.size.y / 2.0f;
            spritePosition.y += (float)font.lineHeight * scale;
            spritePosition.y -= (float)fontCharacter.yOffset * scale;
            spriteObject.transform.localPosition = spritePosition;

            position.x += (fontCharacter.xAdvance + kerning) * scale;

            textSprites.Add(sprite);
        }
    }

    public virtual void DestroyTextSprites()
    {
        if (textSprites == null)
        {
            return;
        }
        foreach (WorldSprite sprite in textSprites)
        {
            // Afterwards the list is null, so the TextValue setter does not rebuild until InitUI
            // or CreateChildSpritesFromText runs again.
            GameObject.Destroy(sprite.gameObject);
        }
        textSprites = null;
    }
};
};
