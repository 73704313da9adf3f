/*
 * Scene studio menu: highlights which background mode is in use, opens the background, save and
 * load menus, and on leaving stores the persistent state before returning to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuSceneStudio : MonoBehaviour
{
	public	PersistenceManager	PersMan;
	public MenuSceneLoad		MSceneLoad;
	public Color CSelected;
	public Color CUnselected;
	public Button BBgNone;
	public Button BBgImage;

	void Start()
	{
	}

	/// <summary>
	/// Recolors the two background buttons each time the menu opens, so the highlight matches
	/// SettingsManager_Scene.
	/// </summary>
	void OnEnable()
	{
		if(SettingsManager_Scene.IsUsingImageForBackground())
		{
			BBgNone.image.color = CUnselected;
			BBgImage.image.color = CSelected;
		}
		else
		{
			BBgNone.image.color = CSelected;
			BBgImage.image.color = CUnselected;
		}
	}

	public void ClickBackground()
	{
		GiraffeUIManager.SInstance.MSceneStudioBackground.GetComponent<MenuSceneBackground>().LoadMenu();
		GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MSceneStudioBackground);
	}

	public void ClickAmbient()
	{
	}

	public void ClickSave()
	{
		GiraffeUIManager.ShowMenu(
			GiraffeUIManager.SInstance.MSceneSave,
			GiraffeUIManager.SInstance.MSceneSave.GetComponent<MenuSceneSave>().Prepare
		);
	}

	public void ClickLoad()
	{
		GiraffeUIManager.ShowMenu(MSceneLoad.GetComponent<RectTransform>(), MSceneLoad.Prepare);
	}

	/// <summary>
	/// Choice 1 highlights the image button and opens the background menu; any other value
	/// highlights the none button and resets the scene.
	/// </summary>
	public void ClickBackground(int Choice)
	{
		switch(Choice)
		{
		case 1:
			BBgNone.image.color = CUnselected;
			BBgImage.image.color = CSelected;
			ClickBackground();
			break;

		default:
			BBgNone.image.color = CSelected;
			BBgImage.image.color = CUnselected;
			SettingsManager_Scene.ResetScene();
			break;
		}
	}

	public void ClickBack()
	{
		PersMan.SavePersistentState();
		GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MMain);
	}

	public void BackPressed()
	{
		ClickBack();
	}
}
