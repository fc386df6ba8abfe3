/*
 * Shows an integer as a row of digit sprites, one child WorldSprite per digit created in Start,
 * with the ones digit at the origin and higher digits placed leftward.
 */
using UnityEngine;
using System.Collections.Generic;
using GarviRio.Sprite;

namespace GarviRio
{
	public class ScoreCounter: MonoBehaviour
	{
		public int value = 0;
		public int numDigits = 5;
		public string spriteName = "red_letter_";
		public bool showLeadingZeros = true;
		public float scale = 24.0f;
		List<WorldSprite> sprites;

		protected void Start()
		{
			sprites = new List<WorldSprite>();
			for(var i = 0; i < numDigits; i++)
			{
				GameObject go = new GameObject("Digit" + i.ToString(), typeof (WorldSprite));
				WorldSprite s = go.GetComponent<WorldSprite>();
				go.transform.parent = transform;
				sprites.Add(s);	
			}
			
			UpdateSprites();
		}

		protected void Update()
		{

		}

		protected void UpdateSprites()
		{
			var currentPos = Vector3.zero;
			string valStr = value.ToString();
			
			// Pads with zeros so every digit sprite has a character; without showLeadingZeros the
			// sprites of the padding are hidden.
			int shownDigits = valStr.Length;
			while(valStr.Length < numDigits)
				valStr = "0" + valStr;

			for(int i = 0; i < sprites.Count; i++)
			{
				var s = sprites[i];
				s.scale = scale;
				if(!showLeadingZeros && i >= shownDigits)
					s.Hide();
				else
					s.Create(spriteName + valStr[valStr.Length - 1 - i]);
				s.transform.localPosition = currentPos;
				// Each step left moves by the sprite's width less 1/scale.
				currentPos.x -= s.size.x;
				currentPos.x += 1.0f / scale;
			}
		}

		public void SetValue(int newValue)
		{
			// Clamps to what numDigits can show, 0 to 99999 for 5 digits; the number of sprites
			// stays as created in Start.
			value = Mathf.Clamp(newValue, 0, (int)Mathf.Pow(10, numDigits) - 1);
			UpdateSprites();
		}

		public void Hide()
		{
			foreach(WorldSprite s in sprites)
			{
				s.Hide();
			}
		}
	}
}
