/*
 * Lists, saves and loads scene themes, each kept as a binary file in a Scene Themes folder under
 * the persistent data path. The static methods work through the single instance kept by Start.
 * SaveSceneTheme therefore needs that instance to exist: it stores the bytes and folder on the
 * instance before Save hands them to a SaveJob.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using GiraffeUtilities;

public class SceneThemeManager : MonoBehaviour {
	
	private static SceneThemeManager instance;
	
	private byte[][][] b_clock;
	private byte[][] b_layout;
	private byte[][] b_scene;
	private string path;

	// Use this for initialization
	void Start () {
		if(instance != null) {
			UnityEngine.GameObject.Destroy(this.gameObject);
			return;
		}
		instance = this;

		this.enabled = false;
	}
	
	public static string[] GetSceneThemes() {
		string[] ret = new string[0];

		//Load names
		DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath + "/Scene Themes/");
		if(dir.Exists) {
			FileInfo[] fis = dir.GetFiles("*.*");
			ret = new string[fis.Length];
			int index = 0;

			foreach (FileInfo item in fis) {
				// Drops the last seven characters, the length of ".binary", so "Sunset.binary"
				// becomes "Sunset".
				ret[index] = item.Name.Substring(0,item.Name.Length-7);//".binary"
				index++;
			}
		}

		return ret;
	}

	public static void SaveSceneTheme(string ThemeName, byte[][] SceneBytes) {
		//setup directory
		DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath + "/Scene Themes/");
		if(!dir.Exists) {
			dir.Create();
		}

		//Save the file
		instance.b_scene = SceneBytes;

		instance.path = Application.persistentDataPath + "/Scene Themes";

		instance.Save(ThemeName);
	}

	public static void LoadTheme(string ThemeName) {
		BinaryFormatter bf = new BinaryFormatter();
		// Any failure in opening, deserializing or applying the file is reported with a toast.
		try {
			byte[][] data;
			using (FileStream fs = File.Open(Application.persistentDataPath + "/Scene Themes/" + ThemeName + ".binary",FileMode.Open)) {
				data = (byte[][])bf.Deserialize(fs);
			}
			
			SettingsManager_Scene.Instance.Load(data);
		} catch (System.Exception) {
			AndroidRelay.PostToast("Load FAILED");
		}
	}

	private void Save(string fileName) {

		SaveJob<byte[][]> job = new SaveJob<byte[][]>();

		job.fileName = fileName;
		job.path     = path;

		job.data     = b_scene;

		// Null or empty data writes nothing but still posts the saved toast.
		if(job.data!=null && job.data.Length>0) {
			job.StartWithCallback(SaveCallBack);
		} else {
			SaveCallBack();
		}
	}
	
	private void SaveCallBack() {
		AndroidRelay.PostToast("Scene Saved!");
	}
}
