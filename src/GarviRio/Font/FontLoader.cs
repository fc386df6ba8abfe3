/*
 * Two loaders each build a Font from a TextAsset of XML metrics and a texture stored under the
 * same name in Resources/Fonts. Each loader deserializes the XML into its own metrics classes and
 * turns every glyph into a sub-texture named by its decimal character code. It loads these into a
 * SpriteSheet, then creates one Font.Character per glyph pointing at the matching sprite. Any
 * exception is logged and the loader returns null. The Shoebox format carries offsets and advance,
 * while the SpriteFont2 format has only rectangles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using GarviRio.Sprite;

namespace GarviRio.Font {
	public class FontLoaderShoebox {
		public static Font LoadFromResource(string name)
		{
			string path = "Fonts/";
			try {
				// If the metrics asset is missing, staticData is null and reading .bytes below
				// throws; the catch turns that into a null return.
				TextAsset staticData = Resources.Load(path + name, typeof(TextAsset)) as TextAsset;
				
				SpriteSheet sheet = new SpriteSheet();
				
				// Uses the same path with a different type, so Resources picks the texture that
				// shares the font's name.
				sheet.texture = Resources.Load(path + name, typeof(Texture)) as Texture;
				
				sheet.CreateMaterial();
				sheet.Name = name;
				
				
				XmlSerializer serializer = new XmlSerializer(typeof(FontMetrics));
				Stream stream = new MemoryStream(staticData.bytes);
				FontMetrics fontMetrics = serializer.Deserialize(stream) as FontMetrics;
				stream.Close();
				

				//Populate texture atlas from file
				
				SpriteSheet.SerializableSpriteSheet convertedData = new SpriteSheet.SerializableSpriteSheet();
				convertedData.width = 0;
				convertedData.height = 0;
				convertedData.textureAtlas = new List<SpriteSheet.SerializableSpriteSheet.SubTexture>();
				
				foreach(FontMetrics.Character character in fontMetrics.fontMetrics)
				{
					// A glyph with id 65 becomes a sub-texture named "65"; GetSprite below looks
					// sprites up by that same string, so the two loops must name them alike.
					convertedData.textureAtlas.Add(
						new SpriteSheet.SerializableSpriteSheet.SubTexture() {
						name = character.key.ToString(),
						x = character.x,
						y = character.y,
						width = character.width,
						height = character.height
					});
				}
				
				sheet.LoadSerializedData(convertedData);
				
				Font font = new Font(name, sheet);
				
				foreach(FontMetrics.Character character in fontMetrics.fontMetrics)
				{
					// Copies the offsets and advance from the XML so that layout code can place
					// each glyph.
					Font.Character fontCharacter = new Font.Character() {
						width = character.width,
						height = character.height,
						xAdvance = character.xadvance,
						xOffset = character.xoffset,
						yOffset = character.yoffset,
						sprite = sheet.GetSprite(character.key.ToString())
					};
					
					// The int id is cast to char; a repeated id makes Dictionary.Add throw, and
					// the catch then discards the whole font.
					font.characters.Add((char)character.key, fontCharacter);
				}
				
				//Convert FontMetrics into Font
				return font;
			} catch (Exception e) {
				// Only logged, so a failed load is seen by the caller as a null return.
				Debug.Log(e);
			}
			
			return null;
		}
		
		/// <summary>
		/// Expects a root &lt;font file="..."&gt; with &lt;chars&gt; holding &lt;char&gt; elements
		/// whose id, x, y, width, height, xoffset, yoffset and xadvance are attributes.
		/// </summary>
		[XmlRoot("font")]
		public class FontMetrics
		{
			[XmlAttribute("file")]
			public string file;
			
			[XmlArray("chars"),XmlArrayItem("char")]
			public List<Character> fontMetrics;
			
			public class Character
			{
				[XmlAttribute("id")]
				public int key;
				
				[XmlAttribute("x")]
				public int x;
				
				[XmlAttribute("y")]
				public int y;
				
				[XmlAttribute("width")]
				public int width;
				
				[XmlAttribute("height")]
				public int height;
				
				[XmlAttribute("xoffset")]
				public int xoffset;
				
				[XmlAttribute("yoffset")]
				public int yoffset;
				
				[XmlAttribute("xadvance")]
				public int xadvance;
			}
		}

	}
	
	/// <summary>
	/// Load a font file that was produced by SpriteFont2
	/// </summary>
	public class FontLoaderSpriteFont2 {
		
		/// <summary>
		/// Load a font
		/// Load two resources with same name, the font metrics and the texture
		/// </summary>
		/// <param name="name">
		/// A <see cref="System.String"/>
		/// </param>
		public static Font LoadFromResource(string name)
		{
			string path = "Fonts/";
			try {
				TextAsset staticData = Resources.Load(path + name, typeof(TextAsset)) as TextAsset;
				
				SpriteSheet sheet = new SpriteSheet();
				
				sheet.texture = Resources.Load(path + name, typeof(Texture)) as Texture;
				
				sheet.CreateMaterial();
				sheet.Name = name;
				
				
				XmlSerializer serializer = new XmlSerializer(typeof(FontMetrics));
				Stream stream = new MemoryStream(staticData.bytes);
				FontMetrics fontMetrics = serializer.Deserialize(stream) as FontMetrics;
				stream.Close();
				
				//Populate texture atlas from file
				
				SpriteSheet.SerializableSpriteSheet convertedData = new SpriteSheet.SerializableSpriteSheet();
				convertedData.width = 0;
				convertedData.height = 0;
				convertedData.textureAtlas = new List<SpriteSheet.SerializableSpriteSheet.SubTexture>();
				
				foreach(FontMetrics.Character character in fontMetrics.fontMetrics)
				{
					convertedData.textureAtlas.Add(
						new SpriteSheet.SerializableSpriteSheet.SubTexture() {
						name = character.key.ToString(),
						x = character.x,
						y = character.y,
						width = character.width,
						height = character.height
					});
				}
				
				sheet.LoadSerializedData(convertedData);
				
				Font font = new Font(name, sheet);
				
				foreach(FontMetrics.Character character in fontMetrics.fontMetrics)
				{
					// xAdvance is taken from the glyph width and the offsets stay at 0, because
					// this format carries no spacing data.
					Font.Character fontCharacter = new Font.Character() {
						width = character.width,
						height = character.height,
						xAdvance = character.width,
						sprite = sheet.GetSprite(character.key.ToString())
					};
					
					font.characters.Add((char)character.key, fontCharacter);
				}
				
				//Convert FontMetrics into Font
				return font;
			} catch (Exception e) {
				Debug.Log(e);
			}
			
			return null;
		}
		
		/// <summary>
		/// Expects a root &lt;fontMetrics file="..."&gt; containing a &lt;fontMetrics&gt; list of
		/// &lt;character key="..."&gt; elements.
		/// </summary>
		[XmlRoot("fontMetrics")]
		public class FontMetrics
		{
			[XmlAttribute("file")]
			public string file;
			
			[XmlArray("fontMetrics"),XmlArrayItem("character")]
			public List<Character> fontMetrics;

			
			public class Character
			{
				[XmlAttribute("key")]
				public int key;

				/// <summary>
				/// With no attributes, XmlSerializer reads these from child elements such as
				/// &lt;x&gt;, not from attributes.
				/// </summary>
				public int x;
				public int y;
				public int width;
				public int height;
			}
		}

	}
}
