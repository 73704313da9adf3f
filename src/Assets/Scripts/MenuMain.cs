using UnityEngine;
using UnityEngine.UI;

public class MenuMain : MonoBehaviour
{
	public Text		T_AdAndPreview;
	public GameObject	GOAdText;
	public GameObject	GOEye;
	public RectTransform	RTPerformance;

	public void ClickClockGallery()
	{
		GiraffeUIManager.SInstance.MClockGallery.GetComponent<MenuClockGallery>().LoadClocksForDisplay(false);
		GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MClockGallery);
	}

	public void ClickLayout()
	{
		GiraffeUIManager.ShowMenu(
			GiraffeUIManager.SInstance.MLayout,
			GiraffeUIManager.SInstance.MLayout.GetComponent<MenuSettingsLayout>().Synchronize
		);
	}

	public void ClickAdOrPreview()
	{
		if(GOEye.activeInHierarchy)
		{
			GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MFullscreenPreview);
		}
		else
		{
			#if UNITY_EDITOR
			return;
			#endif

			try
			{
				AndroidJavaObject plugin = new AndroidJavaObject("com.rensara.lwp.clockstudio.AndroidUnityBridge");
				plugin.CallStatic("RequestGetFullVersion", "yes");
			}
			catch(System.Exception)
			{
			}
		}
	}

	public void ClickClockStudio()
	{
		ClockManager.LoadStudioForClock();
		GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MClockStudio);
	}

	public void ClickSceneStudio()
	{
		GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MSceneStudio);
	}

	public void PremiumToggle(bool activate)
	{
		if(activate)
		{
			GOAdText.SetActive(false);
			GOEye.SetActive(true);
		}
		else
		{
			GOAdText.SetActive(true);
			GOEye.SetActive(false);
		}
	}

	public void BackPressed()
	{
		AndroidRelay.CallAndroidFunction("FlagExit");
	}

	public void ClickExit()
	{
		AndroidRelay.CallAndroidFunction("FlagExit");
	}

	public void ClickPerformance()
	{
		GiraffeUIManager.ShowMenu(
			RTPerformance,
			RTPerformance.GetComponent<MenuPerformance>().PrepareMenu
		);
	}
}
