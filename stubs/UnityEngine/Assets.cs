// Stand-in for Unity's assets and services: Resources (TextAssets from the project's Resources folder, prefabs the
// host registers), TextAsset, Texture2D (PNG size only; blank pixels), Sprite, Material, SpriteRenderer, PlayerPrefs
// (a file in the data folder), QualitySettings, Application, Screen, Time and Debug.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
	}

	public class Texture2D : Object
	{
		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		// Reads the size from the PNG header; the pixels are not kept.
		public bool LoadImage(byte[] data)
		{
			// Unity decodes the pixels here; this stub only checks three signature bytes and reads
			// the size from the header.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}

		// Blank pixels: each reads as transparent black, and one that is set is not kept.
		public Color GetPixelBilinear(float u, float v) { return new Color(0f, 0f, 0f, 0f); }

		public void SetPixel(int x, int y, Color color) { }

		// A blank (transparent) PNG of the texture's size.
		public byte[] EncodeToPNG()
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteInt(header, 0, width);
			WriteInt(header, 4, height);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + 4 * width];
				for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
			}
			WriteChunk(png, "IDAT", pixels.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteInt(byte[] buffer, int at, int value)
		{
			buffer[at] = (byte)(value >> 24);
			buffer[at + 1] = (byte)(value >> 16);
			buffer[at + 2] = (byte)(value >> 8);
			buffer[at + 3] = (byte)value;
		}

		static void WriteChunk(Stream png, string type, byte[] data)
		{
			byte[] chunk = new byte[data.Length + 12];
			WriteInt(chunk, 0, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
			Array.Copy(data, 0, chunk, 8, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < chunk.Length - 4; i++)
			{
				crc ^= chunk[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			WriteInt(chunk, chunk.Length - 4, (int)~crc);
			png.Write(chunk, 0, chunk.Length);
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public float pixelsPerUnit { get; private set; }

		// As in Unity, a sprite is 100 pixels to a world unit unless told otherwise.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture.name };
		}
	}

	public class Material : Object { }

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
		public Color color = Color.white;
		public Material material;
		public int sortingOrder;
	}

	public static class Resources
	{
		static SortedDictionary<string, GameObject> prefabs = new SortedDictionary<string, GameObject>(StringComparer.Ordinal);

		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		// The host's prefabs: taken out of the scene, loaded by path like Unity's.
		public static void Register(string path, GameObject prefab)
		{
			prefab.is_asset = true;
			prefab.transform.SetParent(null, false);
			Player.UpdateActivation(prefab);
			prefabs[path] = prefab;
		}

		internal static void Clear()
		{
			prefabs.Clear();
		}

		public static T Load<T>(string path) where T : Object
		{
			if (typeof(T) == typeof(GameObject))
			{
				GameObject go;
				return prefabs.TryGetValue(path, out go) ? (T)(Object)go : null;
			}
			string folder = Path.Combine(Root, Path.GetDirectoryName(path));
			if (!Directory.Exists(folder)) return null;
			foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
			{
				// Any file found is read as a TextAsset. Asking for another type throws on this
				// cast, where Unity gives null.
				return (T)(Object)ReadText(file);
			}
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> found = new List<T>();
			if (typeof(T) == typeof(GameObject))
			{
				foreach (KeyValuePair<string, GameObject> pair in prefabs)
				{
					if (pair.Key.StartsWith(path + "/", StringComparison.Ordinal)) found.Add((T)(Object)pair.Value);
				}
				return found.ToArray();
			}
			string folder = Path.Combine(Root, path);
			if (!Directory.Exists(folder)) return found.ToArray();
			string[] files = Directory.GetFiles(folder);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files) found.Add((T)(Object)ReadText(file));
			return found.ToArray();
		}

		static TextAsset ReadText(string file)
		{
			return new TextAsset { name = Path.GetFileNameWithoutExtension(file), bytes = File.ReadAllBytes(file) };
		}

		// Nothing is cached here: the collector frees what nothing holds.
		public static void UnloadUnusedAssets()
		{
			GC.Collect();
		}
	}

	// Kept in PlayerPrefs.txt in the data folder, written on every change.
	public static class PlayerPrefs
	{
		static Dictionary<string, int> ints = new Dictionary<string, int>();

		internal static void Read()
		{
			ints.Clear();
			if (Application.persistentDataPath == null || !File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath))
			{
				string[] pair = line.Split('=');
				ints[pair[0]] = int.Parse(pair[1], CultureInfo.InvariantCulture);
			}
		}

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		public static int GetInt(string key, int defaultValue = 0)
		{
			int value;
			return ints.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			ints[key] = value;
			Save();
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> pair in ints) lines.Add(pair.Key + "=" + pair.Value.ToString(CultureInfo.InvariantCulture));
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, lines);
		}
	}

	public static class QualitySettings
	{
		public static int antiAliasing { get; set; }
		public static int masterTextureLimit { get; set; }
	}

	public static class Application
	{
		// Set by the host (a setting), so that every run and test has its own folder.
		public static string persistentDataPath { get; set; }
	}

	public static class Screen
	{
		/// <summary>
		/// Unity's Screen size is read-only; here the host sets it to turn the screen.
		/// </summary>
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
	}

	public static class Time
	{
		/// <summary>
		/// Unity measures this per frame; here every frame lasts exactly 1/30 s.
		/// </summary>
		public static float deltaTime { get { return 1f / 30f; } }
		public static float time { get; private set; }

		internal static void Advance() { time += deltaTime; }
		internal static void Reset() { time = 0f; }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}
}
