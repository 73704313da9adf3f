/*
 * Applies the anti-aliasing and texture limit stored in player preferences at start, with 0 as the
 * default for both, and can store the current values under the same keys.
 */
using UnityEngine;

public class PerformanceManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
		LoadQualitySettingsFromPreferences();
		this.enabled = false;
	}

	public void SaveNewQualitySettings () {
		PlayerPrefs.SetInt("PerfAA", QualitySettings.antiAliasing);
		PlayerPrefs.SetInt("PerfTex", QualitySettings.masterTextureLimit);
	}

	public void LoadQualitySettingsFromPreferences() {
		QualitySettings.antiAliasing = PlayerPrefs.GetInt("PerfAA",0);
		QualitySettings.masterTextureLimit = PlayerPrefs.GetInt("PerfTex",0);
	}
}
