/*
 * Builds a clickable list of saved scene themes and previews each one live by loading it into the
 * scene settings when it is clicked. Prepare snapshots the current scene settings into revert_data
 * before building the list. ClickApply keeps whatever was last loaded, while ClickRevert reloads
 * the snapshot, and both return to the scene studio menu with CleanMenu passed along.
 * PrepareToHide and RestoreToPreHiddenState swap the preview out for the snapshot and back again,
 * keeping the preview in hold_scene meanwhile.
 */
using UnityEngine;
using UnityEngine.UI;
using GiraffeUtilities;

public class MenuSceneLoad : MonoBehaviour, ISpecialVisibility {

	public Color CSelected;
	public Color CUnselected;

	public GameObject BPrototype;

	public RectTransform RTEmptyNotice;

	public RectTransform RTListParent;

	private Button[] clickable_items;
	private byte[][] revert_data;
	/// <summary>
	/// Index into clickable_items of the highlighted theme, or -1 when none is selected.
	/// </summary>
	private int selected_index;

	public RectTransform RTFreeBlocker;

	private byte[][] hold_scene;

	[HideInInspector]
	public bool is_powerful;

	public void Prepare() {
		CleanMenu();

		revert_data = SettingsManager_Scene.Instance.GetData();

		string[] names = SceneThemeManager.GetSceneThemes();
		clickable_items = new Button[names.Length];
		int index = 0;

		foreach (string name in names) {
			// Copied on each pass so each listener captures its own index; capturing index itself
			// would hand every button the final count.
			int temp = index;

			clickable_items[index] = Instantiate<GameObject>(BPrototype).GetComponent<Button>();
			clickable_items[index].gameObject.name = name;
			clickable_items[index].GetComponentInChildren<Text>().text = name;
			clickable_items[index].GetComponent<RectTransform>().SetParent(RTListParent,false);
			// Rows stack downward 60 units apart, so the third theme sits at y = -120.
			clickable_items[index].GetComponent<RectTransform>().anchoredPosition = new Vector2(0f,-60f*index);
			
			clickable_items[index].onClick.AddListener(()=>{OnItemSelect(temp);});
			clickable_items[index].gameObject.SetActive(true);
			
			index++;
		}

		RTEmptyNotice.gameObject.SetActive(names.Length==0);
		if(names.Length>0) {
			// The list is 60 units tall per theme; with no themes it keeps one row's height for
			// the empty notice.
			RTListParent.sizeDelta = new Vector2(320f,60*index);
		} else {
			RTListParent.sizeDelta = new Vector2(320f,60);
		}

		if (is_powerful) {
			RTFreeBlocker.gameObject.SetActive(false);
		} else {
			RTFreeBlocker.gameObject.SetActive(true);
		}
	}

	private void OnItemSelect(int index) {
		//de-select the current selection
		if(selected_index>-1) {
			clickable_items[selected_index].image.color = CUnselected;
			clickable_items[selected_index].interactable = true;
		}
		selected_index = index;

		//Select it!
		clickable_items[selected_index].image.color = CSelected;
		// The chosen button can't be clicked again until another item takes the selection.
		clickable_items[selected_index].interactable = false;

		SceneThemeManager.LoadTheme(clickable_items[selected_index].gameObject.name);
	}

	public void CleanMenu() {
		// Reset to -1 first so OnItemSelect never recolours a button that is about to be
		// destroyed.
		selected_index = -1;
		if (clickable_items != null) {
			foreach (Button item in clickable_items) {
				UnityEngine.GameObject.Destroy(item.gameObject);
			}
		}

		clickable_items = null;
	}

	//Apply
	public void ClickApply() {
		GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MSceneStudio,CleanMenu);
	}

	//Revert
	public void ClickRevert() {
		if (revert_data != null) {
			SettingsManager_Scene.Instance.Load(revert_data);
		}
		GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MSceneStudio,CleanMenu);
	}

	public void PrepareToHide() {
		hold_scene = SettingsManager_Scene.Instance.GetData();
		SettingsManager_Scene.Instance.Load(revert_data);
	}

	public void RestoreToPreHiddenState() {
		SettingsManager_Scene.Instance.Load(hold_scene);
	}
}
