/*
 * Performance menu that writes its texture-quality and anti-aliasing sliders straight into Unity's
 * QualitySettings, so changes take effect at once. Apply has PerformanceManager store them, revert
 * has it reload the stored values, and both then return to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuPerformance : MonoBehaviour
{
	public Slider		SQuality;
	public Slider		SAA;
	public PerformanceManager	PM;
	public RectTransform	RTMenuMain;

	public void PrepareMenu()
	{
		//masterTextureLimit:
		//Higher number == lower resolution textures
		//0 is full resolution - default value
		SQuality.value = -1f * QualitySettings.masterTextureLimit;

		//0 | 2 | 4 | 8
		switch(QualitySettings.antiAliasing)
		{
			case 0:
				break;
			case 2:
				break;
			case 4:
				break;
			case 8:
				break;
		}

	}

	public void OnValueChangedQuality(float newValue)
	{
		// The slider holds the negated limit, so -1.6 becomes limit 2; further right means sharper
		// textures.
		QualitySettings.masterTextureLimit = Mathf.RoundToInt(newValue * -1f);
	}

	public void OnValueChangedAA(float newValue)
	{
		// Slider steps 0 to 3 become 0, 2, 4 or 8 samples; any other value leaves the setting
		// unchanged.
		int arg = Mathf.RoundToInt(newValue);
		switch(arg)
		{
			case 0:
				QualitySettings.antiAliasing = 0;
				break;
			case 1:
				QualitySettings.antiAliasing = 2;
				break;
			case 2:
				QualitySettings.antiAliasing = 4;
				break;
			case 3:
				QualitySettings.antiAliasing = 8;
				break;
		}
	}

	public void ClickApply()
	{
		PM.SaveNewQualitySettings();
		GiraffeUIManager.ShowMenu(RTMenuMain);
	}

	public void ClickRevert()
	{
		PM.LoadQualitySettingsFromPreferences();
		GiraffeUIManager.ShowMenu(RTMenuMain);
	}
}
