/*
 * Runs the clock theme save menu alongside an Android-side dialog. Prepare shows that dialog and
 * builds two matching button lists, portrait and landscape, with one entry per saved theme of the
 * current clock; OnDisable destroys them and hides the dialog. Clicking an entry or typing its
 * exact name highlights it in both lists. Android calls ClickSaveFromAndroid with the name and
 * whether layout and scene data go along. A name already in the list brings up an animated
 * overwrite prompt; otherwise ThemeManager saves at once and the menu returns to the clock studio.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MenuSave : MonoBehaviour
{
    public float AnimTime;
	public Color	CSelected;
	public Color	CUnselected;
	public RectTransform	RTListParentPort;
	public RectTransform	RTListParentLand;
	public RectTransform	RTConfirmationPrompt;
	public RectTransform	RTMainGroup;
	public GameObject	BPrototype;
	public Text TConfimrationName;

	/// <summary>
	/// Parallel lists: entry i in both arrays carries the same theme name, and both are null while
	/// the menu is closed.
	/// </summary>
	Button[] saves_port;
	Button[] saves_land;
	/// <summary>
	/// The highlighted pair, one button from each list, or null when nothing is selected.
	/// </summary>
	Button current_port;
	Button current_land;
	/// <summary>
	/// True while a prompt animation runs; a second animation started meanwhile ends at once
	/// without doing anything.
	/// </summary>
	bool anim_flag;
	string save_name;
	/// <summary>
	/// Set only by ClickSaveFromAndroid and read by SaveBypass to decide whether layout and scene
	/// data go into the theme.
	/// </summary>
	bool layout_flag;
	bool scene_flag;

	void OnDisable()
	{
		// Destroys the generated buttons so the next Prepare starts from an empty list; the
		// prototype itself stays and is kept inactive.
		if(saves_land != null)
		{
			foreach(Button b in saves_land)
			{
				Destroy(b.gameObject);
			}

			saves_land = null;
		}

		if(saves_port != null)
		{
			foreach(Button b in saves_port)
			{
				Destroy(b.gameObject);
			}

			saves_port = null;
		}

		AndroidRelay.CallAndroidFunction("HideSaveMenu");
		BPrototype.SetActive(false);
	}

	public void Prepare()
	{
		// Routes the Android save dialog to this clock save before showing it.
		AndroidRelay.Coms.SAC.SetSavePartner(SettingsActivityListenner.AndroidSavePartner.ClockSave);
		AndroidRelay.CallAndroidFunction("ShowSaveMenu", "yes");

		// An empty name makes ClickSave refuse until a name arrives.
		save_name		= string.Empty;
		anim_flag		= false;

		RTMainGroup.gameObject.SetActive(true);
		RTMainGroup.localScale		= Vector3.one;
		RTConfirmationPrompt.gameObject.SetActive(false);
		
		string[] names = ThemeManager.GetThemesForClock(ClockManager.Instance.ClockCurrent.GetName());

		int i = 0;
		saves_port = new Button[names.Length];
		saves_land = new Button[names.Length];
		foreach(string name in names)
		{
			saves_port[i] = GameObject.Instantiate(BPrototype).GetComponent<Button>();
			saves_port[i].gameObject.SetActive(true);
			saves_port[i].name = name;
			saves_port[i].GetComponentInChildren<Text>().text = name;

            saves_port[i].transform.SetParent(RTListParentPort, false);
			// Stacks buttons 60 units apart downward: index 0 at y 0, index 3 at y -180.
			saves_port[i].GetComponent<RectTransform>().anchoredPosition = new Vector2 (saves_port[i].GetComponent<RectTransform>().anchoredPosition.x, -60 * i);

			saves_port[i].image.color = CUnselected;

			saves_land[i] = GameObject.Instantiate(BPrototype).GetComponent<Button>();
			saves_land[i].gameObject.SetActive(true);
			saves_land[i].name = name;
			saves_land[i].GetComponentInChildren<Text>().text = name;

			saves_land[i].transform.SetParent(RTListParentLand, false);
			// Landscape buttons reuse the portrait button's x, with the same y.
			saves_land[i].GetComponent<RectTransform>().anchoredPosition = new Vector2 (saves_port[i].GetComponent<RectTransform>().anchoredPosition.x, -60 * i);

			saves_land[i].image.color = CUnselected;

			// A fresh copy per iteration, so each listener reports its own index instead of the
			// loop's final value.
			int temp = i;

			saves_port[i].onClick.AddListener(()=>OnThemeSelect(temp));

			saves_land[i].onClick.AddListener(()=>OnThemeSelect(temp));
			
			i++;
		}

		//if there are no themes, create a prototype that says as much
		if(saves_port.Length == 0)
		{
			// The placeholder gets no click listener, so clicking it selects nothing.
			saves_port = new Button[1];
			saves_land = new Button[1];

			i = 0;
			saves_port[i] = GameObject.Instantiate(BPrototype).GetComponent<Button>();
			saves_port[i].gameObject.SetActive(true);
			saves_port[i].name = "No custom themes found";
			saves_port[i].GetComponentInChildren<Text>().text = "No custom themes found";

            saves_port[i].transform.SetParent(RTListParentPort, false);
			saves_port[i].GetComponent<RectTransform>().anchoredPosition = new Vector2 (saves_port[i].GetComponent<RectTransform>().anchoredPosition.x, -60 * i);

			saves_port[i].image.color = CUnselected;

			saves_land[i] = GameObject.Instantiate(BPrototype).GetComponent<Button>();
			saves_land[i].gameObject.SetActive(true);
			saves_land[i].name = "No custom themes found";
			saves_land[i].GetComponentInChildren<Text>().text = "No custom themes found";

			saves_land[i].transform.SetParent(RTListParentLand, false);
			saves_land[i].GetComponent<RectTransform>().anchoredPosition = new Vector2 (saves_port[i].GetComponent<RectTransform>().anchoredPosition.x, -60 * i);

			saves_land[i].image.color = CUnselected;
		}
	}

	public void ClickCancel()
	{
		GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MClockStudio);
	}

	public void ClickSave()
	{
		// Nothing is saved without a name; a toast tells the user and the menu stays open.
		if(save_name.Length == 0)
		{
			AndroidRelay.PostToast("You must enter a name!");
			return;
		}

		// An existing theme of that name asks for confirmation first; ClickConfirm does the save
		// afterwards.
		if(CheckForNameConflict(save_name))
		{
			ShowSaveConfirmationMenu();
		}
		else
		{
			SaveBypass();
			ClickCancel();
		}
	}

   public void SaveBypass()
   {
        // Get scene data if it is wanted.
        byte[][] layout_data = null;
        byte[][] scene_data = null;

        // Left-out parts are passed as empty arrays, not null.
        if (layout_flag)
            layout_data = SettingsManager_Layout.Instance.GetData();
        else
            layout_data = new byte[0][];

        if (scene_flag)
            scene_data = SettingsManager_Scene.Instance.GetData();
        else
            scene_data = new byte[0][];
        
        // The theme is filed under the current clock's name together with that clock's current
        // data.
        ThemeManager.SaveTheme(save_name, ClockManager.Instance.ClockCurrent.GetName(), ClockManager.GetCurrentData(), layout_data, scene_data);
   }

    private void ShowSaveConfirmationMenu()
    {
        StartCoroutine(ShowSaveConfirmationAnimation());
    }

    /// <summary>
    /// Scales the prompt from 0 to 1 while the main group shrinks from 1 to 0 over AnimTime; with
    /// AnimTime 0.4, after 0.1 s they stand at 0.25 and 0.75.
    /// </summary>
    IEnumerator ShowSaveConfirmationAnimation()
    {
        if (anim_flag)
            yield break;
        anim_flag = true;

        // Set name.
        TConfimrationName.text = save_name;

        RTConfirmationPrompt.gameObject.SetActive(true);
        RTMainGroup.gameObject.SetActive(true);

        RTConfirmationPrompt.localScale = Vector3.zero;
        RTMainGroup.localScale = Vector3.one;

        float time_elapsed = 0.0f;
        while (time_elapsed < AnimTime)
        {
            RTConfirmationPrompt.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, time_elapsed / AnimTime);
            RTMainGroup.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, time_elapsed / AnimTime);

            time_elapsed += Time.deltaTime;
            yield return null;
        }

        // The loop ends before the fraction reaches 1, so the final scales are set exactly here.
        RTConfirmationPrompt.localScale = Vector3.one;
        RTMainGroup.localScale = Vector3.zero;

        RTMainGroup.gameObject.SetActive(false);
        anim_flag = false;

        yield break;
    }

    public void HideSaveConfirmationMenu()
    {
        StartCoroutine(HideSaveConfirmationAnimation());
    }

    /// <summary>
    /// Saves with the name and flags from the ClickSaveFromAndroid call that opened the prompt.
    /// </summary>
    public void ClickConfirm()
    {
        HideSaveConfirmationMenu();
        SaveBypass();

        ClickCancel();
    }

    /// <summary>
    /// Reverse of the show animation: the prompt shrinks to 0, the main group grows back to 1, then
    /// the prompt is deactivated.
    /// </summary>
    IEnumerator HideSaveConfirmationAnimation()
    {
        if (anim_flag)
            yield break;
        anim_flag = true;

        RTConfirmationPrompt.gameObject.SetActive(true);
        RTMainGroup.gameObject.SetActive(true);

        RTConfirmationPrompt.localScale = Vector3.one;
        RTMainGroup.localScale = Vector3.zero;

        float time_elapsed = 0.0f;
        while (time_elapsed < AnimTime)
        {
            RTConfirmationPrompt.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, time_elapsed / AnimTime);
            RTMainGroup.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, time_elapsed / AnimTime);

            time_elapsed += Time.deltaTime;
            yield return null;
        }

        RTConfirmationPrompt.localScale = Vector3.zero;
        RTMainGroup.localScale = Vector3.one;

        RTConfirmationPrompt.gameObject.SetActive(false);
        anim_flag = false;

        yield break;
    }

	/// <summary>
	/// Exact, case-sensitive match against button names, which are the theme names; the landscape
	/// list suffices since both lists hold the same names.
	/// </summary>
	bool CheckForNameConflict(string name)
	{
		foreach(Button b in saves_land)
		{
			if(name == b.gameObject.name)
				return true;
		}

		return false;
	}

	void SelectByName(string name)
	{
		foreach(Button b in saves_land)
		{
			if(name == b.gameObject.name)
			{
				b.image.color = CSelected;
				current_land = b;
				// The portrait partner is found by the landscape button's index in its own array.
				current_port = saves_port[System.Array.IndexOf(saves_land, b)];
				current_port.image.color = CSelected;
			}
		}
	}

	public void ClickClear()
	{
		save_name = string.Empty;

		if(current_land)
			current_land.image.color = CUnselected;

		if(current_port)
			current_port.image.color = CUnselected;

		current_land = null;
		current_port = null;
	}

    public void OnIFChange(string inputText)
    {
        // Drops the old highlight first, then highlights the entry whose name equals the typed
        // text; a partial name highlights nothing.
        if(current_land)
            current_land.image.color = CUnselected;

        if(current_port)
            current_port.image.color = CUnselected;

        current_land = null;
        current_port = null;

        SelectByName(inputText);
    }

	void OnThemeSelect(int index)
	{
		// Sends the chosen name to the Android text field, then moves the highlight to this pair.
		AndroidRelay.CallAndroidFunction("SetNewInputFieldText", saves_land[index].gameObject.name);

		if(current_land)
			current_land.image.color = CUnselected;

		if(current_port)
			current_port.image.color = CUnselected;

		saves_land[index].image.color = CSelected;
		saves_port[index].image.color = CSelected;

		current_land = saves_land[index];
		current_port = saves_port[index];
	}

	public void ClickSaveFromAndroid(bool include_layout, bool include_scene, string name)
	{
		// Flags and name are stored before ClickSave because SaveBypass reads them, possibly later
		// after confirmation.
		layout_flag = include_layout;
		scene_flag = include_scene;

		save_name = name;
		ClickSave();
	}

	public void ClickCancelFromAndroid()
	{
		ClickCancel();
	}

	public void ClickClearFromAndroid()
	{
		ClickClear();
	}

	public void BackPressed()
	{
		// With the prompt open, back only closes it; otherwise it leaves for the clock studio.
		if(RTConfirmationPrompt.gameObject.activeInHierarchy)
		{
			HideSaveConfirmationMenu();
		}
		else
		{
			ClickCancel();
		}
	}
}
