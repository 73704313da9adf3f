using System;
using System.IO;
using UnityEngine;
using MiviRo;

//Shows one menu at a time, the load lock, and the UI's hiding while the wallpaper shows.
public class GiraffeUIManager : MonoBehaviour
{
	/// <summary>
	/// Runs after the old menu is hidden and before the new one is activated.
	/// </summary>
	public delegate void MenuCallback();

	public static GiraffeUIManager SInstance;

	public RectTransform MMain;
	public RectTransform MClockGallery;
	public RectTransform MClockStudio;
	public RectTransform MStudioPaint;
	public RectTransform MSave;
	public RectTransform MLayout;
	public RectTransform MFullscreenPreview;
	public RectTransform MSceneStudio;
	public RectTransform MSceneStudioBackground;
	public RectTransform MSceneSave;
	public RectTransform MSceneLoad;
	public RectTransform MEmpty;

	public UITransition S_UITransition;
	//loading overlay
	public RectTransform RTLoadLock;
	//parent of the menus
	public GameObject GOUI;
	public AdManager AM;

	private RectTransform current_menu;
	private bool pro_checked;
	private bool billing_checked;
	private bool started_up;

	void Awake()
	{
		// Set in Awake so other scripts can use SInstance from their Start.
		SInstance = this;
	}

	//The UI waits under the load lock until the pro and store checks are in.
	void Start()
	{
		StartLoadLock();
	}

	public static void NotifyDoneCheckingPro()
	{
		SInstance.pro_checked = true;
		SInstance.DoneChecking();
	}

	public static void NotifyDoneCheckingBilling()
	{
		SInstance.billing_checked = true;
		SInstance.DoneChecking();
	}

	private void DoneChecking()
	{
		// Ownership is checked on every report, even before both are in.
		InsureOwnership();

		// Either check may finish first. started_up opens the main menu only once, even if a check
		// reports twice.
		if (pro_checked && billing_checked && !started_up)
		{
			started_up = true;
			EndLoadLock(MMain);
		}
	}

	//Nothing not owned outlives the menu that previews it.
	private void InsureOwnership()
	{
		MClockGallery.GetComponent<MenuClockGallery>().InsureCurrentClockIsOwned();
		MSceneStudioBackground.GetComponent<MenuSceneBackground>().InsureImageOwnership();
	}

	public static void ShowMenu(RectTransform menu)
	{
		ShowMenu(menu, null);
	}

	public static void ShowMenu(RectTransform menu, MenuCallback callback)
	{
		GiraffeUIManager ui = SInstance;

		// Only one menu is ever active.
		if (ui.current_menu != null)
		{
			ui.current_menu.gameObject.SetActive(false);
		}

		if (callback != null)
		{
			// The new menu is still inactive here, so its contents are ready before its OnEnable
			// runs.
			callback();
		}

		menu.gameObject.SetActive(true);
		ui.current_menu = menu;

		//the gallery shown again (after its purchase's load lock) keeps its own preview
		if (menu != ui.MClockGallery)
		{
			ui.InsureOwnership();
		}

		// Any menu change may show an ad, but never while one is already showing.
		if (ui.AM.IsItTimeForAd() && !ui.AM.IsShowingAd())
		{
			ui.AM.ShowAd();
		}
	}

	public static void CleanMenus()
	{
		GiraffeUIManager ui = SInstance;
		ui.MStudioPaint.GetComponent<MenuStudioPainter>().ClearMenus();
		ui.MClockStudio.GetComponent<MenuClockStudio>().MenuStyler.ClearMenus();
		ui.MClockGallery.GetComponent<MenuClockGallery>().ClearThemes();
		ui.MSceneLoad.GetComponent<MenuSceneLoad>().CleanMenu();
		ui.MSceneStudioBackground.GetComponent<MenuSceneBackground>().ThoroughClean();
	}

	public static void StartLoadLock()
	{
		SInstance.RTLoadLock.gameObject.SetActive(true);
	}

	public static void EndLoadLock(RectTransform menu)
	{
		SInstance.RTLoadLock.gameObject.SetActive(false);
		ShowMenu(menu);
	}

	public static void NotifyBackPressed()
	{
		//no menu before the start checks are in
		if (SInstance.current_menu != null)
		{
			// SendMessage requires a BackPressed method on the menu. Unity logs an error if there
			// is none.
			SInstance.current_menu.gameObject.SendMessage("BackPressed");
		}
	}

	public void HideMenuMessage()
	{
		// Repeated hide or show calls do nothing, so the adapter sees each hide and restore once.
		if (!GOUI.activeSelf)
		{
			return;
		}

		GOUI.SetActive(false);

		SpecialVisibilityAdapter adapter = CurrentAdapter();
		if (adapter != null)
		{
			adapter.PrepareToHide();
		}
	}

	public void ShowMenuMessage()
	{
		if (GOUI.activeSelf)
		{
			return;
		}

		GOUI.SetActive(true);

		SpecialVisibilityAdapter adapter = CurrentAdapter();
		if (adapter != null)
		{
			adapter.RestoreToPreHiddenState();
		}
	}

	private SpecialVisibilityAdapter CurrentAdapter()
	{
		if (current_menu == null)
		{
			return null;
		}

		return current_menu.GetComponent<SpecialVisibilityAdapter>();
	}

	//Each old theme text file in the folder becomes a theme; the live clock stays as it was.
	public void NotifyOldSavesPath(string folder)
	{
		// Restored after all files, whatever the conversions leave loaded in the clock.
		byte[][][] hold = ClockManager.GetCurrentData();

		string[] files = Directory.GetFiles(folder);
		// Ordinal sort makes the conversion order the same on every device, whatever the file
		// listing order or culture.
		Array.Sort(files, StringComparer.Ordinal);
		foreach (string file in files)
		{
			LegacyColorSchemeConverter.SaveOldTheme(File.ReadAllText(file));
		}

		ClockManager.LoadSettingsFromData(hold, false);
	}
}
