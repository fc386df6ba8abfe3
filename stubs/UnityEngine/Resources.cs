// Stand-in for Unity's Resources, TextAsset, Texture and Texture2D: assets are read from Application.dataPath + "/Resources".
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] extensions = { ".txt", ".json", ".xml", ".bytes", ".png", ".wav", ".ogg" };
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		internal static void ClearCache() { cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type type)
		{
			string root = Path.Combine(Application.dataPath, "Resources");
			foreach (string ext in extensions)
			{
				string file = Path.Combine(root, path + ext);
				if (!File.Exists(file)) continue;
				Object asset = LoadFile(file);
				if (type.IsInstanceOfType(asset)) return asset;
			}
			return null;
		}

		public static Object[] LoadAll(string path, Type type)
		{
			List<Object> found = new List<Object>();
			string dir = Path.Combine(Application.dataPath, "Resources", path);
			if (!Directory.Exists(dir)) return found.ToArray();
			List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
			files.Sort(StringComparer.Ordinal);
			foreach (string file in files)
			{
				if (Array.IndexOf(extensions, Path.GetExtension(file).ToLowerInvariant()) < 0) continue;
				Object asset = LoadFile(file);
				if (type.IsInstanceOfType(asset)) found.Add(asset);
			}
			return found.ToArray();
		}

		static Object LoadFile(string file)
		{
			Object asset;
			if (cache.TryGetValue(file, out asset)) return asset;
			byte[] bytes = File.ReadAllBytes(file);
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".png":
					// width and height are big-endian ints in the IHDR chunk
					int w = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
					int h = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
					asset = new Texture2D(w, h);
					break;
				case ".wav":
				case ".ogg":
					asset = new AudioClip();
					break;
				default:
					asset = new TextAsset(bytes);
					break;
			}
			asset.name = Path.GetFileNameWithoutExtension(file);
			cache[file] = asset;
			return asset;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] _bytes;

		internal TextAsset(byte[] bytes) { _bytes = bytes; }

		public byte[] bytes { get { return _bytes; } }

		public string text
		{
			get
			{
				using (StreamReader reader = new StreamReader(new MemoryStream(_bytes), Encoding.UTF8, true))
					return reader.ReadToEnd();
			}
		}
	}

	public enum TextureWrapMode
	{
		Repeat
	}

	public enum TextureFormat
	{
		RGBA32 = 4
	}

	public class Texture : Object
	{
		public virtual int width { get; internal set; }
		public virtual int height { get; internal set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// These overloads ignore format, mipmap and linear and keep only the size; in Unity they
		/// choose the pixel format, whether a mip chain is made, and the colour space.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height) { }

		// Allocated on first use: loaded sheets can be large and their pixels are blank.
		Color[] Pixels { get { return pixels ?? (pixels = new Color[width * height]); } }

		public Color GetPixel(int x, int y)
		{
			x = Mathf.Clamp(x, 0, width - 1);
			y = Mathf.Clamp(y, 0, height - 1);
			return Pixels[y * width + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = color;
		}

		public void SetPixels(Color[] colors)
		{
			Array.Copy(colors, Pixels, Math.Min(colors.Length, Pixels.Length));
		}

		/// <summary>
		/// Apply does nothing here, whereas Unity uploads the changed pixels to the graphics
		/// device; GetPixel in this stub already reads every SetPixel at once.
		/// </summary>
		public void Apply() { }
	}
}
