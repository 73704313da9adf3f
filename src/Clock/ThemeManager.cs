/*
 * Stores and restores clock themes. User themes are folders under
 * Application.persistentDataPath/Themes/<clock>/<theme> holding BinaryFormatter files:
 * Clock.binary, plus Layout.binary and Scene.binary when present. Stock themes come from
 * Resources. Loading deserializes each part and hands it to ClockManager, SettingsManager_Layout
 * or SettingsManager_Scene. Saving copies the byte arrays into the live instance, then runs Save,
 * SaveLayout and SaveScene as a chain of SaveJob callbacks ending in a toast, so SaveTheme needs a
 * ThemeManager that has already run Start.
 */
using System;
using System.IO;
using UnityEngine;

using GiraffeUtilities;
using MiviRo;

public class ThemeManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first ThemeManager to start; any later one destroys its GameObject, so the static
	/// save path always writes through this one.
	/// </summary>
	private static ThemeManager instance;

	/// <summary>
	/// Pending save data and target folder, written by SaveTheme and read by each step of the save
	/// chain, so they hold whatever the latest SaveTheme call supplied.
	/// </summary>
	private byte[][][] b_clock;
	private byte[][] b_layout;
	private byte[][] b_scene;
	private string path;

	private void Start()
	{
		if(instance != null)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		enabled = false;
	}

	public static TextAsset[] GetStockThemesForClock(string ClockName)
	{
		return Resources.LoadAll<TextAsset>("Themes Index/" + ClockName);
	}

	public static string[] GetThemesForClock(string ClockName)
	{
		// Stays empty when the clock has no theme folder yet; otherwise each subfolder name is one
		// user theme.
		string[] ret = new string[0];

		DirectoryInfo d = new DirectoryInfo(Application.persistentDataPath + "/Themes/" + ClockName);
		if(d.Exists)
		{
			DirectoryInfo[] di = d.GetDirectories("*.*");
			ret = new string[di.Length];
			int count = 0;
			foreach(DirectoryInfo dinfo in di)
			{
				ret[count] = dinfo.Name;
				count++;
			}
		}

		return ret;
	}

	public static void SaveTheme(string ThemeName, string ClockName, byte[][][] ClockBytes, byte[][] LayoutBytes, byte[][] SceneBytes)
	{
		DirectoryInfo d = new DirectoryInfo(Application.persistentDataPath + "/Themes/" + ClockName + "/" + ThemeName);
		// Clearing old files first stops a Layout or Scene file from an earlier save from
		// surviving when the new theme leaves that part out.
		if(d.Exists)
		{
			FileInfo[] files = d.GetFiles();
			foreach(FileInfo file in files)
			{
				file.Delete();
			}
		}
		else
		{
			d.Create();
		}

		instance.b_clock = ClockBytes;
		instance.b_layout = LayoutBytes;
		instance.b_scene = SceneBytes;
		instance.path = Application.persistentDataPath + "/Themes/" + ClockName + "/" + ThemeName;
		instance.Save();
	}

	public static bool HasLayout(string ThemeName, string ClockName)
	{
		DirectoryInfo d = new DirectoryInfo(Application.persistentDataPath + "/Themes/" + ClockName + "/" + ThemeName);
		if(d.Exists)
		{
			FileInfo[] files = d.GetFiles("*.*");
			foreach(FileInfo file in files)
			{
				// Accepts the name with or without the .binary extension, though LoadTheme only
				// opens Layout.binary.
				if(file.Name == "Layout.binary" || file.Name == "Layout")
				{
					return true;
				}
			}
		}
		return false;
	}

	public static bool HasScene(string ThemeName, string ClockName)
	{
		DirectoryInfo d = new DirectoryInfo(Application.persistentDataPath + "/Themes/" + ClockName + "/" + ThemeName);
		if(d.Exists)
		{
			FileInfo[] files = d.GetFiles("*.*");
			foreach(FileInfo file in files)
			{
				if(file.Name == "Scene.binary" || file.Name == "Scene")
				{
					return true;
				}
			}
		}
		return false;
	}

	public static void LoadTheme(string ThemeName, string ClockName, bool LoadLayout, bool LoadScene)
	{
		System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		FileStream Data;

		try
		{
			byte[][][] Info;
			using(Data = File.Open(Application.persistentDataPath + "/Themes/" + ClockName + "/" + ThemeName + "/Clock.binary", FileMode.Open))
			{
				Info = (byte[][][])binaryFormatter.Deserialize(Data);
			}
			// Any failure opening or deserializing the clock file falls back to the default clock
			// instead of propagating.
			ClockManager.LoadSettingsFromData(Info, false);
		}
		catch(Exception)
		{
			ClockManager.LoadDefaultClock();
		}

		// Layout and scene errors are swallowed, so a missing or unreadable file just skips that
		// part.
		if(LoadLayout)
		{
			try
			{
				byte[][] Info;
				using(Data = File.Open(Application.persistentDataPath + "/Themes/" + ClockName + "/" + ThemeName + "/Layout.binary", FileMode.Open))
				{
					Info = (byte[][])binaryFormatter.Deserialize(Data);
				}
				SettingsManager_Layout.Instance.Load(Info);
			}
			catch(Exception)
			{
			}
		}

		if(LoadScene)
		{
			try
			{
				byte[][] Info;
				using(Data = File.Open(Application.persistentDataPath + "/Themes/" + ClockName + "/" + ThemeName + "/Scene.binary", FileMode.Open))
				{
					Info = (byte[][])binaryFormatter.Deserialize(Data);
				}
				SettingsManager_Scene.Instance.Load(Info);
			}
			catch(Exception)
			{
			}
		}
	}

	public static void LoadStockTheme(string ThemeName, string ClockName, bool loadLayout, bool loadScene)
	{
		System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		// Stock themes are read from TextAsset bytes with no error handling, so a missing resource
		// throws; the clock loads first, then scene, then layout.
		MemoryStream parser = new MemoryStream(Resources.Load<TextAsset>("Themes/" + ClockName + "/" + ThemeName + "/" + "Clock").bytes);
		byte[][][] Info = (byte[][][])binaryFormatter.Deserialize(parser);
		parser.Dispose();
		ClockManager.LoadSettingsFromData(Info, false);

		if(loadScene)
		{
			parser = new MemoryStream(Resources.Load<TextAsset>("Themes/" + ClockName + "/" + ThemeName + "/" + "Scene").bytes);
			byte[][] SceneInfo = (byte[][])binaryFormatter.Deserialize(parser);
			parser.Dispose();
			SettingsManager_Scene.Instance.Load(SceneInfo);
		}

		if(loadLayout)
		{
			parser = new MemoryStream(Resources.Load<TextAsset>("Themes/" + ClockName + "/" + ThemeName + "/" + "Layout").bytes);
			byte[][] LayoutInfo = (byte[][])binaryFormatter.Deserialize(parser);
			parser.Dispose();
			SettingsManager_Layout.Instance.Load(LayoutInfo);
		}
	}

	private void Save()
	{
		// First link of the save chain: the clock file is always written, and its completion
		// callback starts SaveLayout.
		new SaveJob<byte[][][]>
		{
			data = b_clock,
			fileName = "Clock",
			path = path
		}.StartWithCallback(SaveLayout);
	}

	private void SaveLayout()
	{
		SaveJob<byte[][]> save = new SaveJob<byte[][]>
		{
			data = b_layout,
			fileName = "Layout",
			path = path
		};

		// A null or empty layout is skipped without writing a file, passing straight to SaveScene
		// so the chain still reaches the toast.
		if(save.data != null && save.data.Length > 0)
		{
			save.StartWithCallback(SaveScene);
		}
		else
		{
			SaveScene();
		}
	}

	private void SaveScene()
	{
		SaveJob<byte[][]> save = new SaveJob<byte[][]>
		{
			data = b_scene,
			fileName = "Scene",
			path = path
		};
		
		if(save.data != null && save.data.Length > 0)
		{
			save.StartWithCallback(SaveCallBack);
		}
		else
		{
			SaveCallBack();
		}
	}

	private void SaveCallBack()
	{
		AndroidRelay.PostToast("Theme Saved!");
	}

	public static void DeleteTheme(string ThemeName, string ClockName)
	{
		try
		{
			// Removes the theme folder recursively; errors such as a missing folder are ignored.
			Directory.Delete(Application.persistentDataPath + "/Themes/" + ClockName + "/" + ThemeName, true);
		}
		catch
		{
		}
	}
}
