/*
 * Restores and saves the clock, layout and scene settings as binary files in a Persistent folder
 * under the app's persistent data path. Loading is put off past the first frame, and each of the
 * three files is read and applied in its own try block, so a missing or unreadable file leaves the
 * others unaffected. Saving runs as a chain: the clock job's callback starts the layout save, that
 * job's callback starts the scene save, and the last callback posts a toast.
 */
using UnityEngine;
using System.Collections;
using GiraffeUtilities;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class PersistenceManager : MonoBehaviour {
	
	private delegate void SimpleVoid();
	
	// Use this for initialization
	void Start () {
		StartCoroutine(RunDelayed(LoadPersistentState));
	}
	
	/// <summary>
	/// Waits one frame and then for the end of that frame before calling method, so components
	/// started alongside this one have already run their Start.
	/// </summary>
	private System.Collections.IEnumerator RunDelayed(SimpleVoid method) {
		yield return null;
		yield return new WaitForEndOfFrame();
		method();
	}
	
	private void LoadPersistentState() {
		BinaryFormatter b;

		//Attempt clock load
		try {
			b = new BinaryFormatter();
			FileStream s;
			byte[][][] clockdata;
			using (s = File.Open(Application.persistentDataPath + "/Persistent/Clock.binary",FileMode.Open)) {
				clockdata = (byte[][][])b.Deserialize(s);
			}
			
			ClockManager.LoadSettingsFromData(clockdata,true);
		} catch (System.Exception) {
			//no clock met no clock happen
			//just load the default clock
			ClockManager.LoadDefaultClock();
		}
		
		//Attempt layout load
		try {
			b = new BinaryFormatter();
			FileStream s;
			byte[][] layoutdata;
			using (s = File.Open(Application.persistentDataPath + "/Persistent/Layout.binary",FileMode.Open)) {
				layoutdata = (byte[][])b.Deserialize(s);
			}
			
			SettingsManager_Layout.Instance.Load(layoutdata);
		} catch (System.Exception) {
			//just leave it as it is
		}
		
		//Attempt scene load
		try {
			b = new BinaryFormatter();
			FileStream s;
			byte[][] scenedata;
			using (s = File.Open(Application.persistentDataPath + "/Persistent/Scene.binary",FileMode.Open)) {
				scenedata = (byte[][])b.Deserialize(s);
			}
			
			SettingsManager_Scene.Instance.Load(scenedata);
		} catch (System.Exception) {
			//just leave it as it is
		}
	}

	
	public void SavePersistentState() {

		// Each later save starts only from the previous job's callback, keeping the three writes
		// in sequence.
		SaveJob<byte[][][]> job = new SaveJob<byte[][][]>();

		job.fileName = "Clock";
		job.path     = Application.persistentDataPath + "/Persistent";

		job.data     = ClockManager.GetCurrentData();

		job.StartWithCallback(SavePersistentStatePart2);
	}

	private void SavePersistentStatePart2() {

		SaveJob<byte[][]> job = new SaveJob<byte[][]>();

		job.fileName = "Layout";
		job.path     = Application.persistentDataPath + "/Persistent";

		job.data     = SettingsManager_Layout.Instance.GetData();

		job.StartWithCallback(SavePersistentStatePart3);
	}

	private void SavePersistentStatePart3() {

		SaveJob<byte[][]> job = new SaveJob<byte[][]>();

		job.fileName = "Scene";
		job.path     = Application.persistentDataPath + "/Persistent";

		job.data     = SettingsManager_Scene.Instance.GetData();

		job.StartWithCallback(SaveCallBack);
	}

	private void SaveCallBack() {
		AndroidRelay.PostToast("State Saved!");
	}
}
