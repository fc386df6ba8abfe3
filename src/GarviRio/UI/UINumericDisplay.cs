/*
 * Shows leadingText followed by an integer as a row of glyph sprites, and reuses those sprites
 * when the value changes. InitUI lays out one '0' sprite for each character that is not a space.
 * Later Value sets compare the new text with displayedText and re-mesh only the sprites whose
 * character changed, rebuilding the row when the length differs. Layout always uses the '0'
 * glyph's metrics, so every character gets the same advance. Sets made while textSprites is null
 * are dropped without storing the value.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GarviRio.Sprite;
using GarviRio.Font;

namespace GarviRio.UI 
{
    public class UINumericDisplay : UIElement
    {
        public string formatString = "0";

        public string leadingText = string.Empty;

        private Font.Font font;

        private int displayedValue = 0;
        private string displayedText;

        public int Value
        {
            set
            {
                if (textSprites == null)
                {
                }
                else
                {
                    // Repeated identical values skip all sprite work.
                    if (displayedValue == value)
                    {
                        return;
                    }
                    displayedValue = value;
                    UpdateChildSpritesForValue(value);
                }
            }
        }

        public override string TextValue
        {
            get
            {
                return displayedText;
            }

            set
            {
                //NOT USED
            }
        }

        public override void CreateChildSpritesFromText(string textValue)
        {
            //NOT USED
        }

        public override void DestroyTextSprites()
        {
            //NOT USED
        }

        public override void InitUI()
        {
            if (string.IsNullOrEmpty(fontName))
            {
                Debug.LogError("Invalid font name!");
            }

            // The lookup runs even after an empty name is logged; logging does not stop it.
            font = FontManager.Instance.GetFont(fontName);

            string valStr = leadingText + string.Format("{0}", displayedValue );

			// Every character but a space is first built as '0'; spaces get no sprite.
			displayedText = Regex.Replace(valStr, "[^ ]", "0");

			//first time is used to create the number string
			CreateChildSprites(displayedText);
				
			base.InitUI();
		}

		public override void UpdateUI(float deltaTime)
		{
			base.UpdateUI(deltaTime);
		}

		private void CreateChildSprites( string text )
        {
            // Old sprites go through the base removal because this class's own DestroyTextSprites
            // does nothing.
            base.DestroyTextSprites();

			displayedText = text;

			if (textSprites == null) {
				textSprites = new List<WorldSprite>();
			}

			Vector3 caretPos = Vector3.zero;

			// letterSpacing is in font units. The starting scale applies only to spaces that come
			// before the first glyph, which then replaces it.
			int letterSpacing = -2;

			float scale = 0.033f;

            Font.Font.Character fontChar0 = font.GetCharacter('0');

			for (int i = 0; i < displayedText.Length; ++i)
            {
				char currentChar = displayedText[i];

				// A space only moves the caret by one '0' advance, so the sprite list holds only
				// characters that are not spaces.
				if (currentChar == ' ')
                {
					caretPos.x += (fontChar0.xAdvance + letterSpacing) * scale;

					// Wrapping happens only at spaces and only when a positive width is set; each
					// wrap drops 1.6 line heights.
					if (wordWrapWidth > 0.0f && caretPos.x > wordWrapWidth)
					{
						caretPos.x = 0.0f;
						caretPos.y -= font.lineHeight * 1.6f * scale;
					}
					continue;
				}

				Font.Font.Character chr = fontChar0;

				GameObject sprite = new GameObject(currentChar.ToString(), typeof(WorldSprite));
				WorldSprite worldSprite = sprite.GetComponent<WorldSprite>();

				sprite.transform.parent = transform;
				sprite.transform.localRotation = Quaternion.identity;
				sprite.layer = gameObject.layer;

                worldSprite.scale = fontScale;
                
                worldSprite.CreateQuadMesh(chr.sprite);

                //Needed because the scale is easier to find from here			
                if ( chr.width > 0 )
				{
					// The scale from font units to local units is the sprite's rendered width over
					// the glyph's width: a 20-unit glyph rendered 0.6 wide gives 0.03.
					scale = worldSprite.size.x / chr.width;
				}			

				Vector3 pos = caretPos;

				// Sprites are centred, so the position is shifted half an advance right and half
				// the sprite height down from the caret.
				pos.x += (chr.xAdvance * scale) / 2.0f;
			    pos.y -= worldSprite.size.y / 2.0f;
                pos.y += (font.lineHeight * scale);
                pos.y -= ( chr.yOffset * scale );

				//default position,
				sprite.transform.localPosition = pos;							

				caretPos.x += (chr.xAdvance + letterSpacing) * scale;

				textSprites.Add(worldSprite);
			}
		}

        private void UpdateChildSpritesForValue( int value )
        {
            // Example: with no leading text, showing 7 then setting 42 changes the length from 1
            // to 2. The row is rebuilt as "00", and both sprites are then re-meshed to '4' and
            // '2'.
            string valStr = leadingText + string.Format("{0}", value);

            if (displayedText == valStr)
            {
                return;
            }

            if (textSprites == null
                || displayedText == null
                || (displayedText.Length != valStr.Length ))
            {
                // The rebuild uses '0' placeholders, so the loop below sees every digit as changed
                // and re-meshes it.
                displayedText = Regex.Replace(valStr, "[^ ]", "0");


                //regenerate letter sprites
                CreateChildSprites(displayedText);
            }

            int foundSpriteCount = 0;

            for (int i = 0; i < valStr.Length; ++i)
            {
                // Matching characters keep their sprite and only the index advances; spaces never
                // get sprites, so they don't advance it.
                if (valStr[i] == displayedText[i])
                {
                    if (valStr[i] != ' ')
                    {
                        ++foundSpriteCount;
                    }
                    continue;
                }

                if (valStr[i] == ' ')
                {
                    continue;
                }
                else
                {
                    // Characters missing from the font keep their old sprite; the sprite index still
                    // advances past it.
                    Font.Font.Character chr = font.GetCharacter(valStr[i]);
                    if (chr == null || chr.sprite == null)
                    {
                        ++foundSpriteCount;
                        continue;
                    }

                    // foundSpriteCount counts only the characters that are not spaces, so it stays
                    // aligned with textSprites, which has no space entries.
                    WorldSprite worldSprite = textSprites[foundSpriteCount++];
                    worldSprite.CreateQuadMesh(chr.sprite);
                }
            }//end each character

            //do this afterwards, as at the start, the strings may be valid but different lengths
            displayedText = valStr;
        }
	}
}
