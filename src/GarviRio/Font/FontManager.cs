/*
 * A singleton created on first access caches fonts by name, loading each missing one with the
 * loader chosen by importer and storing it only if it loaded.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GarviRio.Font
{
	public class FontManager {
		private static FontManager instance;
		
		private Dictionary<string, Font> fonts;
		
		public static FontManager Instance
		{
			get {
				if(instance == null)
				{
					instance = new FontManager();
					
				}
				return instance;
			}
		}
		
		private FontManager()
		{
			fonts = new Dictionary<string, Font>();
		}
		
		public Font GetFont(string name)
		{
			Font font;
			if(fonts.TryGetValue(name, out font))
			{
				return font;
			}
			
			return null;			
		}
		
		public Font LoadFont(string name, Importer importer)
		{
			//If we already have this font, return it.

			Font font;
			// The cache is keyed by name alone, so asking again with a different importer returns
			// the font already loaded.
			if(fonts.TryGetValue(name, out font))
			{
				Debug.Log("[FontManager] Using existing font " + name);
				return font;
			}
			
			Debug.Log("[FontManager] Loading font " + name);
			
			// For an importer value not handled here, font keeps the null from TryGetValue and
			// null is returned.
			switch(importer)
			{
			case Importer.SpriteFont2:
				font = FontLoaderSpriteFont2.LoadFromResource(name);
				break;
			case Importer.ShoeBox:
				font = FontLoaderShoebox.LoadFromResource(name);
				break;
			}
			
			// Failed loads are not cached, so a later call with the same name tries again.
			if(font != null)
			{
				fonts.Add(name, font);
			}
			
			return font;
		}
		
		public enum Importer {
			SpriteFont2,
			ShoeBox
		}
	}
}
