/*
 * Holds a named font's metrics and sprite for each character in a dictionary keyed by character;
 * both lookups return null for characters that are not in the dictionary.
 */
using System.Collections.Generic;
using GarviRio.Sprite;

namespace GarviRio.Font {
	public class Font {
		public class Character
		{
			public GarviRio.Sprite.Sprite sprite;
			public int width = 0;
			public int height = 0;
			public int xOffset = 0;
			public int yOffset = 0;
			public int xAdvance = 0;
		}

		public string Name {
			get;
			private set;
		}
		
		public int lineHeight = 47;
		
		/// <summary>
		/// Public and filled after construction by callers, as the font loaders do.
		/// </summary>
		public Dictionary<char, Character> characters;
		protected SpriteSheet sheet;

		public Font (string name, SpriteSheet sheet)
		{
			Name = name;
			this.sheet = sheet;
			characters = new Dictionary<char, Character>();
		}
		
		public GarviRio.Sprite.Sprite GetCharacterSprite(char character)
		{
			Character fontCharacter;
			if(characters.TryGetValue(character, out fontCharacter))
			{
				return fontCharacter.sprite;
			}
			return null;
		}
		
		public Character GetCharacter(char character)
		{
			Character fontCharacter;
			if(characters.TryGetValue(character, out fontCharacter))
			{
				return fontCharacter;
			}
			
			return null;
		}
	}
}
