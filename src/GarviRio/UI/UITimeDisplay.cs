/*
 * Shows a time as glyph sprites that are built once from formatString and then patched in place.
 * InitUI looks up the font by fontName and creates one sprite per drawable non-space character.
 * Setting Time formats the value as minutes and seconds and swaps the mesh only on sprites whose
 * character changed. TextValue ignores writes and the inherited text-sprite hooks do nothing,
 * which leaves the glyph sprites to this class.
 */
using GarviRio;
using GarviRio.Sprite;
using GarviRio.Font;
using System.Collections.Generic;
using UnityEngine;

namespace GarviRio.UI
{
public class UITimeDisplay : UIElement
{
    public string formatString = "00:00.00";
    private Font.Font font;
    private float displayedTime;
    private string displayedText;

    public float Time
    {
        // A set is ignored until InitUI has built the sprites, and also when the value is
        // unchanged, so setting the same time again costs nothing.
        set {
            if (textSprites == null)
            {
                return;
            }
            if (displayedTime == value)
            {
                return;
            }
            displayedTime = value;
            UpdateChildSpritesForTime(value);
        }
    }

    public override string TextValue
    {
        get { return displayedText; }
        set {}
    }

    public override void CreateChildSpritesFromText(string textValue)
    {
    }

    public override void DestroyTextSprites()
    {
    }

    public override void InitUI()
    {
        // An empty fontName only logs an error; the font lookup still runs.
        if (string.IsNullOrEmpty(fontName))
        {
            Debug.LogError("Invalid font name!");
        }
        font = FontManager.Instance.GetFont(fontName);

        CreateChildSprites();

        base.InitUI();
    }

    public override void UpdateUI(float deltaTime)
    {
        base.UpdateUI(deltaTime);
    }

    private void CreateChildSprites()
    {
        string t = formatString;
        displayedText = t;

        if (textSprites == null)
        {
            textSprites = new List<WorldSprite>();
        }

        // Alignment
        Vector3 position = Vector3.zero;

        // Import
        int kerning = -2;
        float scale = 0.033f;

        // Update Sprites
        for (int i = 0; i < t.Length; ++i)
        {
            // Fetch
            char character = t[i];
            Font.Font.Character fontCharacter = font.GetCharacter(character);
            // Characters without a glyph get no sprite and no advance.
            if (fontCharacter == null ||
                fontCharacter.sprite == null)
            {
                continue;
            }

            // Space
            if (character == ' ')
            {
                // Advance (to account for space character)
                position.x += (fontCharacter.xAdvance + kerning) * scale;

                // Should we wordwrap?
                if (wordWrapWidth > 0 &&
                    position.x > wordWrapWidth)
                {
                    position.x = 0;
                    position.y -= (font.lineHeight * 1.6f) * scale;
                }
                continue;
            }

            // Create Sprite
            GameObject spriteObject = new GameObject(character.ToString(), new System.Type[] {typeof(WorldSprite)});
            WorldSprite sprite = spriteObject.GetComponent<WorldSprite>();
            spriteObject.transform.parent = this.transform;
            spriteObject.transform.localRotation = Quaternion.identity;
            spriteObject.layer = this.gameObject.layer;
            sprite.scale = fontScale;
            sprite.CreateQuadMesh(fontCharacter.sprite);
            if (fontCharacter.width > 0)
            {
                // After the first created glyph, scale becomes the ratio of that sprite's width to
                // the font's width. This converts font units into local units, and every later
                // position and advance uses it.
                scale = sprite.size.x / fontCharacter.width;
            }

            // Alignment
            // horizontal
            Vector3 spritePosition = position;
            // Centres the sprite in its advance box. It then puts the sprite's top at lineHeight
            // minus yOffset, in scaled units, above the pen position.
            spritePosition.x += ((float)fontCharacter.xAdvance * scale) / 2.0f;
            // vertical
            spritePosition.y -= sprite.size.y / 2.0f;
            spritePosition.y += (float)font.lineHeight * scale;
            spritePosition.y -= (float)fontCharacter.yOffset * scale;
            spriteObject.transform.localPosition = spritePosition;

            // Advance
            position.x += (fontCharacter.xAdvance + kerning) * scale;

            // Add
            textSprites.Add(sprite);
        }
    }

    private void UpdateChildSpritesForTime(float time)
    {
        // Build "New" Text
        string newText = GetFormattedTime(time);

        // Already correct?
        if (displayedText == newText ||
            textSprites == null)
        {
            return;
        }

        // Iterate Characters
        int spriteIndex = 0;
        // spriteIndex follows the sprite for the character at i. It advances on matches and
        // replacements but not on spaces, in step with CreateChildSprites, which makes no sprite
        // for a space.
        for (int i = 0; i < newText.Length; ++i)
        {
            // Fetch
            char character = newText[i];
            // Unchanged characters keep their mesh. For example, going from 01:05.20 to 01:05.21
            // rebuilds only the last sprite.
            if (character == displayedText[i])
            {
                spriteIndex++;
                continue;
            }

            if (character == ' ')
            {
                continue;
            }

            Font.Font.Character fontCharacter = font.GetCharacter(character);
            if (fontCharacter == null ||
                fontCharacter.sprite == null)
            {
                continue;
            }

            // Update Sprite
            WorldSprite sprite = textSprites[spriteIndex++];
            // Replaces the glyph mesh on the existing sprite instead of creating a new GameObject.
            sprite.CreateQuadMesh(fontCharacter.sprite);
        }

        // Done
        displayedText = newText;
    }

    public static string GetFormattedTime(float time)
    {
        // Build "New" Text
        int minutes = Mathf.FloorToInt(time / 60.0f);

        float seconds = time - (float)(minutes * 60);
        // Example: 125.5 gives minutes 2 and seconds 5.5, formatted as 02:05.50. The seconds
        // pattern pads to two integer digits and rounds to hundredths.
        return string.Format("{0:00}:{1:00.00}", minutes, seconds);
    }
};
};
