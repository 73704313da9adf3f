/*
 * Drives the save-theme menu, which shows the existing themes as two parallel button lists, one
 * for portrait and one for landscape layouts, beside a native Android save menu. The name to save
 * arrives through ClickSaveFromAndroid. ClickSave rejects an empty name, asks for overwrite
 * confirmation when the name matches a listed theme, and otherwise saves the current scene
 * settings straight away. The confirmation prompt and the main group swap places through scale
 * animations that share anim_flag, so only one can run at a time. Clicking a row or typing a name
 * moves the highlight across the matching pair of rows.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GiraffeUtilities;

public class MenuSceneSave : MonoBehaviour {
	public float AnimTime;
	public Color CSelected;
	public Color CUnselected;

	public RectTransform RTListParentPort;
	public RectTransform RTListParentLand;
	public RectTransform RTConfirmationPrompt;

	public RectTransform RTMainGroup;

	public GameObject BPrototype;

	public Text TConfimrationName;

	/// <summary>
	/// Entry i in this array and in saves_land hold the same theme, which OnThemeSelect and
	/// SelectByName depend on.
	/// </summary>
	private Button[] saves_port;
	private Button[] saves_land;

	private Button current_port;
	private Button current_land;

	/// <summary>
	/// Set while a prompt animation runs; a second animation requested meanwhile is dropped, not
	/// queued.
	/// </summary>
	private bool anim_flag;

	/// <summary>
	/// Set only by ClickSaveFromAndroid and emptied by Prepare and ClickClear.
	/// </summary>
	private string save_name;

	/// <summary>
	/// Destroys both lists so the next Prepare starts from empty, then hides the native save menu
	/// and the prototype.
	/// </summary>
	private void OnDisable() {
		//Clean UP!
		if(saves_land!=null) {
			foreach (Button b in saves_land) {
				UnityEngine.GameObject.Destroy(b.gameObject);
			}
			saves_land = null;
		}
		if(saves_port!=null) {
			foreach (Button b in saves_port) {
				UnityEngine.GameObject.Destroy(b.gameObject);
			}
			saves_port = null;
		}
		AndroidRelay.CallAndroidFunction("HideSaveMenu");
		BPrototype.SetActive(false);
	}
	
	public void Prepare() {
		// Tells the Android relay which save target is active before asking it to show its save
		// menu.
		AndroidRelay.Coms.SAC.SetSavePartner(SettingsActivityListenner.AndroidSavePartner.SceneSave);
		AndroidRelay.CallAndroidFunction("ShowSaveMenu","no");
		save_name = string.Empty;

		anim_flag = false;

		RTMainGroup.gameObject.SetActive(true);
		RTMainGroup.localScale = Vector3.one;

		RTConfirmationPrompt.gameObject.SetActive(false);

		string[] names = SceneThemeManager.GetSceneThemes();
		int index = 0;

		saves_port = new Button[names.Length];
		saves_land = new Button[names.Length];

		foreach (string name in names) {

			//Port element
			saves_port[index] = Instantiate<GameObject>(BPrototype).GetComponent<Button>();
			// Activated explicitly because a clone copies the prototype's active state, and
			// OnDisable deactivates the prototype.
			saves_port[index].gameObject.SetActive(true);

			saves_port[index].gameObject.name = name;
			saves_port[index].GetComponentInChildren<Text>().text = name;

			saves_port[index].transform.SetParent(RTListParentPort,false);
			saves_port[index].GetComponent<RectTransform>().anchoredPosition = new Vector2(saves_port[index].GetComponent<RectTransform>().anchoredPosition.x,-60f*index);

			saves_port[index].image.color = CUnselected;


			//Land element
			saves_land[index] = Instantiate<GameObject>(BPrototype).GetComponent<Button>();
			saves_land[index].gameObject.SetActive(true);

			saves_land[index].gameObject.name = name;
			saves_land[index].GetComponentInChildren<Text>().text = name;

			saves_land[index].transform.SetParent(RTListParentLand,false);
			saves_land[index].GetComponent<RectTransform>().anchoredPosition = new Vector2(saves_port[index].GetComponent<RectTransform>().anchoredPosition.x,-60f*index);

			saves_land[index].image.color = CUnselected;


			//Set up the callbacks
			int temp = index;
			saves_port[index].onClick.AddListener(()=>{OnThemeSelect(temp);});
			saves_land[index].onClick.AddListener(()=>{OnThemeSelect(temp);});

			index++;
		}

		//Set up for when there's no themes
		if(saves_port.Length == 0) {
			saves_port = new Button[1];
			saves_land = new Button[1];
			index = 0;

			//Port element
			saves_port[index] = Instantiate<GameObject>(BPrototype).GetComponent<Button>();
			saves_port[index].gameObject.SetActive(true);

			saves_port[index].gameObject.name = "No custom themes found";
			saves_port[index].GetComponentInChildren<Text>().text = "No custom themes found";

			saves_port[index].transform.SetParent(RTListParentPort,false);
			saves_port[index].GetComponent<RectTransform>().anchoredPosition = new Vector2(saves_port[index].GetComponent<RectTransform>().anchoredPosition.x,-60f*index);

			saves_port[index].image.color = CUnselected;


			//Land element
			saves_land[index] = Instantiate<GameObject>(BPrototype).GetComponent<Button>();
			saves_land[index].gameObject.SetActive(true);

			saves_land[index].gameObject.name = "No custom themes found";
			saves_land[index].GetComponentInChildren<Text>().text = "No custom themes found";

			saves_land[index].transform.SetParent(RTListParentLand,false);
			saves_land[index].GetComponent<RectTransform>().anchoredPosition = new Vector2(saves_port[index].GetComponent<RectTransform>().anchoredPosition.x,-60f*index);

			saves_land[index].image.color = CUnselected;
		}

	}
	
	#region Button Callbacks
	public void ClickCancel() {
		GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MSceneStudio);
	}
	
	/// <summary>
	/// An empty name is refused with a toast. A name matching a listed theme asks for overwrite
	/// confirmation first; any other name is saved at once and the menu closes.
	/// </summary>
	public void ClickSave() {
		if (save_name.Length == 0) {
			AndroidRelay.PostToast("You must enter a name!");
			return;
		}

		if (CheckForNameConflict(save_name)) {
			ShowSaveConfirmationMenu();
		} else {
			SaveBypass();
			ClickCancel();
		}
	}
	
	public void SaveBypass() {
		// Saves the current scene settings under save_name without checking for a conflict.
		SceneThemeManager.SaveSceneTheme(save_name, SettingsManager_Scene.Instance.GetData());
	}
	
	private void ShowSaveConfirmationMenu() {
		StartCoroutine(ShowSaveConfirmationAnimation());
	}

	/// <summary>
	/// Over AnimTime seconds, advanced by each frame's deltaTime, grows the prompt from zero to
	/// full scale while shrinking the main group to zero.
	/// </summary>
	private IEnumerator ShowSaveConfirmationAnimation() {
		if (anim_flag) {
			yield break;
		}
		anim_flag = true;
		
		TConfimrationName.text = save_name;

		//Raise the menu
		RTConfirmationPrompt.gameObject.SetActive(true);
		RTMainGroup.gameObject.SetActive(true);

		//We do not reset sizes here because the corotuine is not interruptable
		RTConfirmationPrompt.localScale = Vector3.zero;
		RTMainGroup.localScale = Vector3.one;

		//Raise him
		float time_elapsed = 0f;
		while (time_elapsed < AnimTime) {
			RTConfirmationPrompt.localScale = Vector3.Lerp(Vector3.zero,Vector3.one,time_elapsed/AnimTime);
			RTMainGroup.localScale = Vector3.Lerp(Vector3.one,Vector3.zero,time_elapsed/AnimTime);
			time_elapsed += UnityEngine.Time.deltaTime;
			yield return null;
		}

		//Ensure we finish where we need to
		RTConfirmationPrompt.localScale = Vector3.one;
		RTMainGroup.localScale = Vector3.zero;
		RTMainGroup.gameObject.SetActive(false);

		//Done
		anim_flag = false;

		yield break;
	}

	public void HideSaveConfirmationMenu() {
		StartCoroutine(HideSaveConfirmationAnimation());
	}
	
	/// <summary>
	/// Starts the hide animation, saves over the existing theme, then returns to the studio menu.
	/// </summary>
	public void ClickConfirm() {
		HideSaveConfirmationMenu();
		SaveBypass();
		ClickCancel();
	}
	
	/// <summary>
	/// Reverse of the show animation: the prompt shrinks to zero while the main group grows back to
	/// full scale, then the prompt is deactivated.
	/// </summary>
	private IEnumerator HideSaveConfirmationAnimation() {
		if (anim_flag) {
			yield break;
		}
		anim_flag = true;
		
		//Raise the menu
		RTConfirmationPrompt.gameObject.SetActive(true);
		RTMainGroup.gameObject.SetActive(true);

		//We do not reset sizes here because the corotuine is not interruptable
		RTConfirmationPrompt.localScale = Vector3.one;
		RTMainGroup.localScale = Vector3.zero;

		//Raise him
		float time_elapsed = 0f;
		while (time_elapsed < AnimTime) {
			RTConfirmationPrompt.localScale = Vector3.Lerp(Vector3.one,Vector3.zero,time_elapsed/AnimTime);
			RTMainGroup.localScale = Vector3.Lerp(Vector3.zero,Vector3.one,time_elapsed/AnimTime);
			time_elapsed += UnityEngine.Time.deltaTime;
			yield return null;
		}


		//Ensure we finish where we need to
		RTConfirmationPrompt.localScale = Vector3.zero;
		RTMainGroup.localScale = Vector3.one;
		RTConfirmationPrompt.gameObject.SetActive(false);


		//Done
		anim_flag = false;

		yield break;
	}


	/// <summary>
	/// Checks only the landscape list, because the portrait list holds the same names.
	/// </summary>
	private bool CheckForNameConflict(string name) {
		foreach (Button item in saves_land) {
			if (name == item.gameObject.name) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Highlights each landscape row whose name equals name exactly, along with the portrait row at
	/// the same index. current_land and current_port end on the last match.
	/// </summary>
	private void SelectByName(string name) {
		foreach (Button item in saves_land) {
			if (name == item.gameObject.name) {
				item.image.color = CSelected;
				current_land = item;
				current_port = saves_port[System.Array.IndexOf(saves_land, item)];
				current_port.image.color = CSelected;
			}
		}
	}
	public void ClickClear() {
		save_name = string.Empty;

		if (current_land != null) {
			current_land.image.color = CUnselected;			
		}
		if (current_port != null) {
			current_port.image.color = CUnselected;
		}

		current_land = null;
		current_port = null;
	}
	#endregion
	/// <summary>
	/// Runs as the name text changes. It clears the old highlight, then highlights a pair only on
	/// an exact match, so typing "Sun" highlights nothing until the text reads "Sunset".
	/// </summary>
	public void OnIFChange(string inputText) {
		//We do this instead manually to provide instant feedback
		if (current_land != null) {
			current_land.image.color = CUnselected;			
		}
		if (current_port != null) {
			current_port.image.color = CUnselected;
		}
		
		current_land = null;
		current_port = null;

		SelectByName(inputText);
	}
	#region List Manager

	/// <summary>
	/// Sends the clicked theme's name to the Android text field, then moves the highlight to the
	/// row pair at index.
	/// </summary>
	private void OnThemeSelect(int index) {
		AndroidRelay.CallAndroidFunction("SetNewInputFieldText",saves_land[index].gameObject.name);
		if (current_land != null) {
			current_land.image.color = CUnselected;			
		}
		if (current_port != null) {
			current_port.image.color = CUnselected;
		}
		saves_land[index].image.color = CSelected;
		saves_port[index].image.color = CSelected;

		current_land = saves_land[index];
		current_port = saves_port[index];
	}
	#endregion

	#region External Hooks
	/// <summary>
	/// Stores the name typed on the Android side, then runs the normal save path.
	/// </summary>
	public void ClickSaveFromAndroid(string name) {
		save_name = name;
		ClickSave();
	}

	public void ClickCancelFromAndroid() {
		ClickCancel();
	}
	
	public void ClickClearFromAndroid() {
		ClickClear();
	}
	#endregion

	/// <summary>
	/// Back closes the overwrite prompt while it is active; otherwise it leaves the menu.
	/// </summary>
	public void BackPressed() {
		if (RTConfirmationPrompt.gameObject.activeInHierarchy) {
			HideSaveConfirmationMenu();
		} else {
			ClickCancel();
		}
	}
}
