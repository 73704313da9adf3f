/*
 * Runs a clock-picker menu. It loads every clock prefab from the Resources "Clocks" folder and
 * orders owned clocks by name ahead of unowned ones. The user steps through them and each one is
 * previewed through ClockManager. When the menu opens, the live layout and scene settings are
 * copied, so the revert paths and the Default/Current/Theme toggle groups can restore or swap
 * them. Stock or custom themes for the previewed clock are listed as buttons cloned from a
 * prototype. index_current is the previewed clock and index_active is the one in use at open; when
 * they match, navigation reverts instead of loading. A successful purchase rebuilds the list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MiviRo;
using GiraffeUtilities;

public class MenuClockGallery : MonoBehaviour, ISpecialVisibility 
{
	/// <summary>
	/// Length in seconds of the theme-pane flip in FlipAnimation; the clock and theme panes swap at
	/// half this time.
	/// </summary>
	public float AnimTime;
	/// <summary>
	/// Colour for the chosen button of a pair (Owned/Shop, Stock/Import); CUnselected marks the
	/// other one and every theme-list button.
	/// </summary>
	public Color CSelected;
	public Color CUnselected;
	
	//Used for setting the image on the clock
	public Image ClockImage;			
	public Text ClockTitle;
	public Text ThemeTitle;
	
	public Button B_Prev;
	public Button B_Next;			
	public Button B_ThemeCat_Stock;
	public Button B_ThemeCat_Import;		
	public Button B_Owned;
	public Button B_Shop;
	
	/// <summary>
	/// Its OnChange events drive OnLayoutToggle, and TGScene's drive OnSceneToggle; both are
	/// subscribed in Start.
	/// </summary>
	public BetterToggleGroup TGLayout;
	public BetterToggleGroup TGScene;
	
	/// <summary>
	/// The Theme toggles are made interactable only after a theme that supplies that part has been
	/// picked.
	/// </summary>
	public Toggle TLayoutTheme;
	public Toggle TSceneTheme;
	public Toggle TLayoutDefault;
	public Toggle TSceneDefault;
	public Toggle TLayoutCurrent;
	public Toggle TSceneCurrent;

	//need rectTransform for animations
	public RectTransform RTClockPane;
	public RectTransform RTThemePane;
	/// <summary>
	/// Turned about Y by FlipAnimation; which of RTClockPane or RTThemePane shows is switched
	/// halfway through the turn.
	/// </summary>
	public RectTransform RTRotateablePane;

	public RectTransform RTApplyRevertStandard;		
	public RectTransform RTApplyRevertThemeOnly;	
	public RectTransform RT_B_BackToClocks;

	/// <summary>
	/// Shown over the stock theme list unless is_powerful is set; hidden for custom themes.
	/// </summary>
	public RectTransform RTFreeBlocker;		

	//Items for the preview/back animation
	public RectTransform PreviewPane;
	public RectTransform RegularPane;

	public GameObject GOTheme;
	public GameObject GOBuy;
	public GameObject GOStore;
	public Text TBuy;		

	public Image IDeleteMode;

	//This will allow the component to hold each ClockActual that it finds from resources in an organized way
	private ClockActual[] Clocks;										

	//Data to restore user settings when the menu is closed
	private byte[][] data_Layout_Current;			
	private byte[][] data_Layout_Theme;
	private byte[][] data_Scene_Current;
	private byte[][] data_Scene_Theme;

	//flag to prevent anim interruption
	private bool anim_flag = false;

	/// <summary>
	/// One entry per custom-theme button, holding its delete-marker image; entries are assigned
	/// only by LoadCustomThemesForClock.
	/// </summary>
	private Image[] saves_delete_images;

// now taking advantage of Android's own scrolling ability
	public RectTransform RTListParentPort;
	/// <summary>
	/// Buttons now in the theme list; each button's GameObject name is the theme name read back on
	/// selection. ClearThemes destroys them and sets this to null.
	/// </summary>
	private Button[] saves_port;
	private Button current_port;
	public GameObject BPrototype;
	public Button B_Apply;
	public Button B_DeleteMode;
	
	[HideInInspector]
	public bool is_powerful;			//set so that stock theme selection will not be locked


	/// <summary>
	/// Example: with 3 owned and 2 shop clocks this is 3, so indices 3 and 4 are shop clocks; with
	/// no shop clocks it is -1.
	/// </summary>
	private int first_index_of_shop;	//-1 means none (owned), number means at and above that value are locked (number -1)
	/// <summary>
	/// Index into Clocks of the clock on screen; index_active is the index of the clock in use when
	/// the menu opened, or -1 if its name was not found.
	/// </summary>
	private int index_current;
	private int index_active;
	/// <summary>
	/// True while the opening copy is what is loaded, so choosing Current again skips a reload.
	/// </summary>
	private bool currentLayoutLoaded;
	private bool currentSceneLoaded;
	/// <summary>
	/// Set once the opening copies exist; InsureCurrentClockIsOwned does nothing until then.
	/// </summary>
	private bool is_data_safe;

	/// <summary>
	/// Filled by PrepareToHide and read back by RestoreToPreHiddenState.
	/// </summary>
	private byte[][][] hold_clock;
	private byte[][] hold_scene;
	private byte[][] hold_layout;

	/// <summary>
	/// While set, clicking a custom theme deletes it instead of loading it.
	/// </summary>
	private bool flag_deleteMode;

	// Use this for initialization
	void Start () 
	{
		// The toggles only change settings through these handlers, so this must run before the
		// user touches them.
		TGScene.OnChange += OnSceneToggle;
		TGLayout.OnChange += OnLayoutToggle;
	}
	
	// Update is called once per frame
	void Update () 
	{
				
	}

	/// <summary>
	/// Does a full load, then flips to the themes side and swaps the button rows. These SetActive
	/// calls come after LoadClocksForDisplay's and override them, so the order matters.
	/// </summary>
	public void  LoadMenuInThemeOnlyMode()
	{
		LoadClocksForDisplay(false);
		ClickThemeIndicator();

		RTApplyRevertStandard.gameObject.SetActive(false);
		RTApplyRevertThemeOnly.gameObject.SetActive(true);
		RT_B_BackToClocks.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// With is_for_reload false, resets the panes, copies settings and shows the current clock.
	/// With true (used after a purchase), it only rebuilds Clocks and first_index_of_shop, and the
	/// caller fixes index_active and the display.
	/// </summary>
	public void LoadClocksForDisplay(bool is_for_reload)
	{
		if (!is_for_reload)
		{
			is_data_safe = false;
		
			RTApplyRevertStandard.gameObject.SetActive(true);
			RTApplyRevertThemeOnly.gameObject.SetActive(false);
			RT_B_BackToClocks.gameObject.SetActive(true);
			B_Apply.gameObject.SetActive(true);
			GOStore.SetActive(false);

			ClockManager.SafeGuardCurrentClock();
			anim_flag = false;
			// Rotations are reset so the menu opens on the clock face even if a flip was cut off
			// when it last closed.
			RTRotateablePane.rotation = Quaternion.Euler(0,0,0);
			RTClockPane.gameObject.SetActive(true);
			RTThemePane.gameObject.SetActive(false);
			RegularPane.gameObject.SetActive(true);
			PreviewPane.gameObject.SetActive(false);
			RegularPane.localRotation = Quaternion.Euler(0,0,0);
			// The preview pane starts turned 180 degrees so that PreviewAnimation can swing the
			// two panes in opposite directions.
			PreviewPane.localRotation = Quaternion.Euler(0,180,0);
			
			PrepareToggleGroupsAndSaveData();
		}

		B_DeleteMode.gameObject.SetActive(false);	//This is set to false because it prevents me from hiding theme deleting for stock themes
	
		GameObject[] def_objects;		//the resources prefabs as gameobjects from the Resources directory
		
		// Every prefab here must carry a ClockActual component, since each is read through
		// GetComponent without a null check.
		def_objects = Resources.LoadAll<GameObject>("Clocks");	//they got updated into the new trunk/dev
	
		//sorts into lists based on whether or not they are owned.  Insures that default is owned and first in the list
		SortedList<string, ClockActual> owned = new SortedList<string, ClockActual>();
		SortedList<string, ClockActual> shop = new SortedList<string,ClockActual>();

		Clocks = new ClockActual[def_objects.Length];

		for (int i = 0; i < def_objects.Length; i++)
		{
			if (!BillingManager.IsSkuOwned(def_objects[i].GetComponent<ClockActual>().GetSku()))
			{
				shop.Add(def_objects[i].GetComponent<ClockActual>().GetName(), def_objects[i].GetComponent<ClockActual>());
			}
			else
			{
				owned.Add(def_objects[i].GetComponent<ClockActual>().GetName(), def_objects[i].GetComponent<ClockActual>());
			}
		}

		// The owned list is followed by the shop list: owned {A, C} and shop {B} give Clocks = [A,
		// C, B] and first_index_of_shop = 2.
		for (int i = 0; i < Clocks.Length; i++)
		{
			if (i < owned.Count)
			{
				Clocks[i] = owned.Values[i];
			}
			else
			{
				Clocks[i] = shop.Values[i - owned.Count];
			}
		}


		first_index_of_shop = owned.Count;
		if (shop.Count == 0)
		{
			first_index_of_shop = -1;
		}


		if (!is_for_reload)
		{
			//Decide which clock to show first
			index_active = ShowClockWithName(ClockManager.Instance.ClockCurrent.GetName(), true);
		}
		

		// The shop button is hidden when nothing is for sale; this method never shows it again.
		if (shop.Count == 0)
		{
			B_Shop.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Linear search by name; shows the first match and returns its index, or returns -1 without
	/// changing the display.
	/// </summary>
	public int ShowClockWithName(string name, bool IsCurrent)
	{
		int cnt = 0;
		foreach(ClockActual clk in Clocks)
		{
			if (name == clk.GetName())
			{
				ShowClockAtIndex(cnt, IsCurrent);
				return cnt; 
			}
			cnt++;
		}
		return -1;
		
	}

	public void UnloadClocks()
	{
		// Asks Unity to free assets that are no longer referenced; each exit path calls it as it
		// leaves the menu.
		Resources.UnloadUnusedAssets();
	}

// Click Events	
	public void ToggleThemeCat(bool toStock)
	{
		// The selected category's button is made non-interactable so it cannot be clicked again,
		// and delete mode is offered only for custom themes.
		B_ThemeCat_Import.interactable = toStock;
		B_ThemeCat_Stock.interactable = !toStock;
	
		if (toStock)
		{
			B_ThemeCat_Import.image.color = CUnselected;
			B_ThemeCat_Stock.image.color = CSelected;
			
		}
		else
		{
			B_ThemeCat_Import.image.color = CSelected;
			B_ThemeCat_Stock.image.color = CUnselected;
		}

		B_DeleteMode.gameObject.SetActive(!toStock);
	}

	public void ClickThemeCatStock()
	{
		ToggleThemeCat(true);
		ClearThemes();
		LoadStockThemesForClock();
	}

	public void ClickThemeCatCustom()
	{
		ToggleThemeCat(false);
		ClearThemes();
		LoadCustomThemesForClock();
	}

	/// <summary>
	/// Sets three states: no shop clocks (both buttons off, Owned shown as selected); a shop clock
	/// on screen (only Owned clickable, Apply hidden); an owned clock on screen (only Shop
	/// clickable).
	/// </summary>
	private void InsureOwnShopClickState()
	{
		B_Apply.gameObject.SetActive(true);

		if (first_index_of_shop == -1)
		{
			B_Owned.image.color = CSelected;
			B_Shop.image.color = CUnselected;
			B_Owned.interactable = false;
			B_Shop.interactable = false;
		}
		else if (index_current >= first_index_of_shop)
		{
			B_Owned.image.color = CUnselected;
			B_Shop.image.color = CSelected;
			B_Owned.interactable = true;
			B_Shop.interactable = false;
			B_Apply.gameObject.SetActive(false);

		}
		else
		{
			B_Owned.image.color = CSelected;
			B_Shop.image.color = CUnselected;
			B_Owned.interactable = false;
			B_Shop.interactable = true;
		}
	}

	public void ClickOwned()
	{
		// Jumps to index 0, which is the first owned clock whenever any are owned.
		index_current = 0;

		// Returning to the clock that was active reverts ClockManager rather than trying it as a
		// new clock.
		if (index_active == index_current)
		{
			ClockManager.Revert();
		}
		else
		{
			ClockManager.TryNewClock(Clocks[index_current]);
		}
		
		ShowClockAtIndex(index_current, (index_current == index_active));

		InsureOwnShopClickState();
	}

	public void ClickShop()
	{
		// Jumps to the first unowned clock; B_Shop is non-interactable when first_index_of_shop is
		// -1.
		index_current = first_index_of_shop;

		if (index_active == index_current)
		{
			ClockManager.Revert();
		}
		else
		{
			ClockManager.TryNewClock(Clocks[index_current]);
		}
		
		ShowClockAtIndex(index_current, (index_current == index_active));

		InsureOwnShopClickState();
		InsureOwnShopClickState();	//This might that the button being double clicked doesn't get inactivated
	}

	public void ClickNext()
	{
		// There is no bounds check here; it relies on ShowClockAtIndex hiding B_Next at the last
		// index.
		index_current++;
		if (index_active == index_current)
		{
			ClockManager.Revert();
		}
		else
		{
			ClockManager.TryNewClock(Clocks[index_current]);
		}
		ShowClockAtIndex(index_current, (index_current == index_active));
	}
	
	public void ClickPrevious()
	{
		// Relies on B_Prev being hidden at index 0.
		index_current--;
		if (index_active == index_current)
		{
			ClockManager.Revert();
		}
		else
		{
			ClockManager.TryNewClock(Clocks[index_current]);
		}
		ShowClockAtIndex(index_current, (index_current == index_active));
	}

	public void ClickSelectClock()
	{	

	}

	//This is the version when called when in only TOTG mode. 
	public void ClickApplyThemeOnly()
	{
		// Keeps whatever clock and theme are loaded and returns to the clock studio menu.
		GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MClockStudio);
		ClockManager.CleanForPerformance();
		UnloadClocks();
		ClearThemes();
	}
	
	public void ClickRevertThemeOnly()
	{
		// Puts back the clock and the settings copied at open before leaving for the studio menu.
		ClockManager.Revert();
		SettingsManager_Layout.Instance.Load(data_Layout_Current);
		SettingsManager_Scene.Instance.Load(data_Scene_Current);
		GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MClockStudio);
		ClockManager.CleanForPerformance();
		UnloadClocks();
		ClearThemes();
	}

	public void ClickRevert()
	{
		 // Same restore as the theme-only revert, but it returns to the main menu.
		 ClockManager.Revert();
		SettingsManager_Layout.Instance.Load(data_Layout_Current);
		SettingsManager_Scene.Instance.Load(data_Scene_Current);
		GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MMain);
		ClockManager.CleanForPerformance();
		UnloadClocks();
		ClearThemes();
	}

	public void ClickApply()
	{
		// If the clock being shown is not owned, the opening clock and settings are restored, so
		// an unbought clock is not kept.
		if (!BillingManager.IsSkuOwned(ClockManager.Instance.ClockCurrent.GetSku()))
		{
			ClockManager.Revert();
		SettingsManager_Layout.Instance.Load(data_Layout_Current);
		SettingsManager_Scene.Instance.Load(data_Scene_Current);
		}
		
		GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MMain);
		ClockManager.CleanForPerformance();
		UnloadClocks();
		ClearThemes();
	}

	public void ClickBuy()
	{
		// Does nothing until the store has loaded; the load lock taken here is released in
		// PurchaseCallback.
		if (!BillingManager.Instance.StoreLoaded)
		{
			return;
		}

		GiraffeUIManager.StartLoadLock();
		BillingManager.PurchaseItem(ClockManager.Instance.ClockCurrent.GetSku(), PurchaseCallback);
	}

	public void ClickPreview()
	{
		StartCoroutine(PreviewAnimation(true));
	}

	public void ClickPreviewWindow()
	{
		StartCoroutine(PreviewAnimation(false));
	}

	/// <summary>
	/// Runs for a fixed 0.25 s, turning the two panes in opposite directions. Halfway, both are
	/// edge-on (90 degrees) and visibility is swapped at 0.125 s. The end rotations are then set
	/// exactly.
	/// </summary>
	private IEnumerator PreviewAnimation(bool ToPreview)
	{
		// Waits rather than quitting, so a request made during another animation still plays
		// afterwards.
		while(anim_flag)
		{
			yield return null;
		}
	
		anim_flag = true;
		
		bool mid_flag = false;

		Quaternion start_rotation;
		Quaternion end_rotation;

		if(ToPreview)
		{
			start_rotation = Quaternion.Euler(0,0,0);
			end_rotation = Quaternion.Euler(0,180,0);
			RegularPane.gameObject.SetActive(true);
			PreviewPane.gameObject.SetActive(false);
		}
		else
		{
			start_rotation = Quaternion.Euler(0,180,0);
			end_rotation = Quaternion.Euler(0,0,0);
			RegularPane.gameObject.SetActive(false);
			PreviewPane.gameObject.SetActive(true);
		}		

		float time_elapsed = 0;
		
		while(time_elapsed < 0.25f)
		{				
			RegularPane.localRotation = Quaternion.Lerp(start_rotation, end_rotation, time_elapsed/0.25f);
			PreviewPane.localRotation = Quaternion.Lerp(end_rotation, start_rotation, time_elapsed/0.25f);

			if (!mid_flag && time_elapsed >= 0.125f)
			{
				RegularPane.gameObject.SetActive(!ToPreview);
				PreviewPane.gameObject.SetActive(ToPreview);
				mid_flag = true;
			}

			time_elapsed+= Time.deltaTime;
			yield return null;
		}
		
		RegularPane.localRotation = end_rotation;
		PreviewPane.localRotation = start_rotation;

		anim_flag = false;
	}

	private void PurchaseCallback(string result)
	{
		GiraffeUIManager.EndLoadLock(GetComponent<RectTransform>());

		// Any result other than "0" is treated as success; the reload moves the bought clock into
		// the owned part of Clocks.
		if (!result.Equals("0")){
			ReloadClockGallery();
			AndroidRelay.PostToast("Purchase successful; clock Unlocked! Thank you.");
		}
		else
		{
			AndroidRelay.PostToast("Transaction incomplete.");
		}
	}


// Helpers
	private void ShowClockAtIndex(int index, bool isCurrent)
	{
		// index_current is updated here, so every navigation path goes through this method.
		index_current = index;


		//This toggles visibility of the next and previous buttons
		if (index == 0)
		{
			B_Prev.gameObject.SetActive(false);
		}
		else
		{
			B_Prev.gameObject.SetActive(true);
		}

		// Example: with 5 clocks at index 4, 5 > 5 is false and Next is hidden.
		if (Clocks.Length > index + 1)
		{
			B_Next.gameObject.SetActive(true);
		}
		else
		{
			B_Next.gameObject.SetActive(false);
		}

		//This sets the name and image for the front page
		ClockImage.sprite = Clocks[index].Data.ClockImage;
		ClockTitle.text = Clocks[index].GetName();
		// The theme list comes from ClockManager's current clock, so callers switch the clock with
		// TryNewClock or Revert before calling this.
		LoadStockThemesForClock();
		ToggleThemeCat(true);

		if (isCurrent)
		{			
			GOStore.SetActive(false);
			GOBuy.SetActive(false);
			GOTheme.SetActive(true);

			TLayoutCurrent.isOn = true;
			TSceneCurrent.isOn = true;
			ThemeTitle.text = "\"On The Go\" Theme";
		}
		else
		{
			// Ownership is checked on ClockManager's current clock. The "clk_pro" SKU shows the
			// store panel instead of a price. An empty price string becomes "Store Unavailable".
			if (!BillingManager.IsSkuOwned(ClockManager.Instance.ClockCurrent.GetSku()))
			{
				GOStore.SetActive(false);
				GOBuy.SetActive(true);
				GOTheme.SetActive(false);	//since this activates also when crtl + l is activated
				TBuy.text = BillingManager.GetPriceForSku (ClockManager.Instance.ClockCurrent.GetSku());
				if (ClockManager.Instance.ClockCurrent.GetSku().Equals("clk_pro"))
				{
					GOStore.SetActive(true);
					GOBuy.SetActive(false);
				}
				else if (TBuy.text.Length == 0)
				{
					TBuy.text = "Store Unavailable";
				}
				
			}
			else
			{
				GOStore.SetActive(false);
				GOBuy.SetActive(false);
				GOTheme.SetActive(true);
			}
			
			// Clearing these makes a later choice of Current reload the opening copies.
			currentSceneLoaded = false;
			currentLayoutLoaded = false;

			TLayoutDefault.isOn = true;
			TSceneDefault.isOn = true;
			ThemeTitle.text = "Default Theme";
		}

		// The Theme toggles stay locked until a theme is selected for the clock on screen.
		TLayoutTheme.interactable = false;
		TSceneTheme.interactable = false;

		InsureOwnShopClickState();
	}

	public void ClickThemeIndicator()
	{
		// Flips toward whichever side is hidden: the themes when they are not showing, otherwise
		// back to the clock.
		if(!RTThemePane.gameObject.activeInHierarchy)
		{
			StartCoroutine(FlipAnimation(true));
		}
		else
		{
			StartCoroutine(FlipAnimation(false));
		}
	}

	/// <summary>
	/// Ignored if any animation is already running. It lerps RTRotateablePane's world rotation over
	/// AnimTime and swaps the panes at AnimTime/2. The final state is set again after the loop,
	/// which covers an AnimTime of zero, when the loop never runs.
	/// </summary>
	private IEnumerator FlipAnimation(bool ToThemes)
	{
		if (anim_flag)
		{
			yield break;
		}
		anim_flag  = true;

		Quaternion start_ro;
		Quaternion end_ro;

		if (ToThemes)
		{
			start_ro = Quaternion.Euler(0,0,0);
			end_ro = Quaternion.Euler(0,180,0);
			RTClockPane.gameObject.SetActive(true);
			RTThemePane.gameObject.SetActive(false);
		}
		else
		{
			start_ro = Quaternion.Euler(0,180,0);
			end_ro = Quaternion.Euler(0,0,0);
			RTClockPane.gameObject.SetActive(false);
			RTThemePane.gameObject.SetActive(true);
		}

		bool switch_trigger = false;

		float time_elapsed = 0;
		
		while(time_elapsed < AnimTime)
		{				
			RTRotateablePane.rotation = Quaternion.Lerp(start_ro, end_ro, time_elapsed/AnimTime);

			if (!switch_trigger && time_elapsed >= AnimTime/2)
			{
				switch_trigger =true;
				if (ToThemes)
				{
					RTClockPane.gameObject.SetActive(false);
					RTThemePane.gameObject.SetActive(true);
				}
				else
				{
					RTClockPane.gameObject.SetActive(true);
					RTThemePane.gameObject.SetActive(false);
				}
				
			}

			time_elapsed+= Time.deltaTime;
			yield return null;
		}
		
		RTRotateablePane.rotation = end_ro;

		if (ToThemes)
		{
			RTClockPane.gameObject.SetActive(false);
			RTThemePane.gameObject.SetActive(true);
		}
		else
		{
			RTClockPane.gameObject.SetActive(true);
			RTThemePane.gameObject.SetActive(false);
		}

		anim_flag = false;
	}

	public void BackToClocks()
	{
		StartCoroutine(FlipAnimation(false));
	}

	/// <summary>
	/// Lists saved custom themes for the current clock, each button 60 units below the one before,
	/// with its delete marker hidden. A placeholder button is shown when there are none.
	/// </summary>
	private void LoadCustomThemesForClock()
	{
			ClearThemes();
			RTFreeBlocker.gameObject.SetActive(false);

			//allow for user input here
			string[] themes = ThemeManager.GetThemesForClock(ClockManager.Instance.ClockCurrent.GetName());
			int cnt = 0;
			saves_port = new Button[themes.Length];
			//Using prototype for buttons and preparing them as to be selected UTILIGY GAMEOBJECT CONCEPT
			saves_delete_images = new Image[saves_port.Length];
			foreach (string s in themes)
			{
				saves_port[cnt] = Instantiate(BPrototype).GetComponent<Button>();
				saves_port[cnt].gameObject.SetActive(true);
				saves_port[cnt].gameObject.name = s;
				saves_port[cnt].GetComponentInChildren<Text>().text = s;						//sets the text button to the file name.
				saves_port[cnt].transform.SetParent(RTListParentPort, false);					//sets the UI pack path/parent
				saves_port[cnt].GetComponent<RectTransform>().anchoredPosition = new Vector2(saves_port[cnt].GetComponent<RectTransform>().anchoredPosition.x, -60 * cnt);	//Correcting there position in world
				saves_port[cnt].image.color = CUnselected;									//sets the color
				saves_delete_images[cnt] = saves_port[cnt].gameObject.GetComponent<ReferenceUtility>().image;
				saves_delete_images[cnt].gameObject.SetActive(false);


				// The lambda captures a variable, not its value; capturing cnt would give every
				// button cnt's final value, one past the last index.
				int temp = cnt; //THIS IS IMPORTANT TO PREVENT OUT OF BOUNDS EXC!
				saves_port[cnt].onClick.AddListener(()=>OnThemeSelect(temp));

				cnt++;
			}

			// The placeholder has no click listener and gets no delete image.
			if (saves_port.Length == 0)
			{
				saves_port = new Button[1];
				cnt = 0;
				saves_port[cnt] = Instantiate(BPrototype).GetComponent<Button>();
				saves_port[cnt].gameObject.SetActive(true);
				saves_port[cnt].gameObject.name = "No custom themes found";
				saves_port[cnt].GetComponentInChildren<Text>().text = "No custom themes found";						
				saves_port[cnt].transform.SetParent(RTListParentPort, false);					
				saves_port[cnt].GetComponent<RectTransform>().anchoredPosition = new Vector2(saves_port[cnt].GetComponent<RectTransform>().anchoredPosition.x, -60 * cnt);	
				saves_port[cnt].image.color = CUnselected;	
			}
	}

	//Loads the stock themes for a particular clock.  Clock manager must have the clock you want in it.
	public void LoadStockThemesForClock()
	{
		ClearThemes();
				
		// Stock themes come back as TextAssets; each button is named after its asset, and that
		// name is passed to LoadStockTheme.
		TextAsset[] ta = ThemeManager.GetStockThemesForClock(ClockManager.Instance.ClockCurrent.GetName());
		
		int cnt = 0;
		saves_port = new Button[ta.Length];
		//Using prototype for buttons and preparing them as to be selected UTILIGY GAMEOBJECT CONCEPT
		saves_delete_images = new Image[saves_port.Length];
		foreach (TextAsset s in ta)
		{
			saves_port[cnt] = Instantiate(BPrototype).GetComponent<Button>();
			saves_port[cnt].gameObject.SetActive(true);
			saves_port[cnt].gameObject.name = s.name;
			saves_port[cnt].GetComponentInChildren<Text>().text = s.name;						//sets the text button to the file name.
			saves_port[cnt].transform.SetParent(RTListParentPort, false);					//sets the UI pack path/parent
			saves_port[cnt].GetComponent<RectTransform>().anchoredPosition = new Vector2(saves_port[cnt].GetComponent<RectTransform>().anchoredPosition.x, -60 * cnt);	//Correcting there position in world
			saves_port[cnt].image.color = CUnselected;									//sets the color


			int temp = cnt; //THIS IS IMPORTANT TO PREVENT OUT OF BOUNDS EXC!
			saves_port[cnt].onClick.AddListener(()=>OnStockThemeSelect(temp));

			cnt++;
		}

		if (saves_port.Length == 0)
		{
			saves_port = new Button[1];
			cnt = 0;
			saves_port[cnt] = Instantiate(BPrototype).GetComponent<Button>();
			saves_port[cnt].gameObject.SetActive(true);
			saves_port[cnt].gameObject.name = "No custom themes found";
			saves_port[cnt].GetComponentInChildren<Text>().text = "No custom themes found";						
			saves_port[cnt].transform.SetParent(RTListParentPort, false);					
			saves_port[cnt].GetComponent<RectTransform>().anchoredPosition = new Vector2(saves_port[cnt].GetComponent<RectTransform>().anchoredPosition.x, -60 * cnt);	
			saves_port[cnt].image.color = CUnselected;	
		}

		// Hides the blocker that covers stock themes when is_powerful is set; otherwise it is
		// shown.
		if (is_powerful)
		{
			RTFreeBlocker.gameObject.SetActive(false);			//This gameObject Destroys block on stock theme use for PRO
		}
		else
		{
			RTFreeBlocker.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Safe to call repeatedly: null entries are skipped and the array is set to null.
	/// saves_delete_images is left as it was.
	/// </summary>
	public void ClearThemes()
	{
		if (saves_port != null)
		{
			foreach (Button but in saves_port)
			{
				if (but != null)
				{
					Destroy(but.gameObject);
				}
			}
			saves_port = null;
		}
	}

	/// <summary>
	/// Loads both the layout and scene of the stock theme, then copies them as the theme data so
	/// the Theme toggles can bring them back after Default or Current is chosen.
	/// </summary>
	private void OnStockThemeSelect(int index)
	{
		ThemeManager.LoadStockTheme(saves_port[index].gameObject.name, ClockManager.Instance.ClockCurrent.GetName(), true, true);
		ThemeTitle.text = saves_port[index].gameObject.name;

		currentSceneLoaded = false;
		data_Scene_Theme = SettingsManager_Scene.Instance.GetData();
		TSceneTheme.interactable = true;
		TSceneTheme.isOn = true;


		currentLayoutLoaded = false;
		data_Layout_Theme = SettingsManager_Layout.Instance.GetData();
		TLayoutTheme.interactable = true;
		TLayoutTheme.isOn = true;
	
	}

	private void OnThemeSelect(int index)
	{
		// A deleted theme's button is only hidden, not destroyed, so the indices held by the other
		// buttons stay valid.
		if (flag_deleteMode)
		{
			ThemeManager.DeleteTheme(saves_port[index].gameObject.name, ClockManager.Instance.ClockCurrent.GetName());

			saves_port[index].gameObject.SetActive(false);
		}
		else
		{
			bool hasScene = false;
			bool hasLayout = false;

			// Only the parts the theme actually contains are loaded; a missing part keeps whatever
			// is already applied.
			hasLayout = ThemeManager.HasLayout(saves_port[index].gameObject.name, ClockManager.Instance.ClockCurrent.GetName());
			hasScene = ThemeManager.HasScene(saves_port[index].gameObject.name, ClockManager.Instance.ClockCurrent.GetName());
			ThemeManager.LoadTheme(saves_port[index].gameObject.name, ClockManager.Instance.ClockCurrent.GetName(), hasLayout, hasScene);

			ThemeTitle.text = saves_port[index].gameObject.name;

			if (hasScene)
			{
				currentSceneLoaded = false;
				data_Scene_Theme = SettingsManager_Scene.Instance.GetData();
				TSceneTheme.interactable = true;
				TSceneTheme.isOn = true;
			}
			else
			{
				currentSceneLoaded = false;
				// If Theme was on, Default is switched on first, so the group still has a
				// selection after Theme is turned off and disabled.
				if (TSceneTheme.isOn)
				{
					TSceneDefault.isOn = true;
				}
				TSceneTheme.interactable = false;
				TSceneTheme.isOn = false;
			}

			if (hasLayout)
			{
				currentLayoutLoaded = false;
				data_Layout_Theme = SettingsManager_Layout.Instance.GetData();

				TLayoutTheme.interactable = true;
				TLayoutTheme.isOn = true;
			}
			else
			{
				currentLayoutLoaded = false;
				if (TLayoutTheme.isOn)
				{
					TLayoutDefault.isOn = true;
				}
				TLayoutTheme.interactable = false;
				TLayoutTheme.isOn = false;
			}

		}
	}

//whichever radio button does not have a bae after being biasly clicked will still have it's data stored in a byte array.
//If a subsequent toggle is clicked first but has no base then a biased loading of a "full settings theme" is appropriate
	private void PrepareToggleGroupsAndSaveData()
	{
	
		data_Scene_Current = SettingsManager_Scene.Instance.GetData();
		data_Layout_Current = SettingsManager_Layout.Instance.GetData();
		is_data_safe = true;

		currentLayoutLoaded = true;
		currentSceneLoaded  = true;

		TLayoutTheme.interactable = false;
		TSceneTheme.interactable = false;
		TLayoutTheme.isOn = false;
		TSceneTheme.isOn = false;
		TLayoutDefault.isOn = false;
		TSceneDefault.isOn = false;
		TSceneCurrent.isOn = true;
		TLayoutCurrent.isOn = true;
		
	}
	
	//These two functions assume that the current data is always the starting point before a user switches on a new toggle
	private void OnSceneToggle(Toggle t)
	{
		// Only the toggle being switched on matters, and it is matched by GameObject name, so the
		// toggles must be named exactly "Default", "Current" and "Theme".
		if (t != null && t.isOn)
		{
			switch(t.gameObject.name)
			{
			case"Default":	SettingsManager_Scene.ResetScene(); 
							currentSceneLoaded = false;
							TSceneCurrent.isOn = false;
							TSceneTheme.isOn = false;
							break;
			// The copy is reloaded only if something else was loaded since, which
			// currentSceneLoaded tracks.
			case"Current":	if (!currentSceneLoaded) 
							{	
								SettingsManager_Scene.Instance.Load(data_Scene_Current);
								currentSceneLoaded = true;
							}
							TSceneTheme.isOn = false;
							TSceneDefault.isOn = false;
							break;
			case"Theme":    SettingsManager_Scene.Instance.Load(data_Scene_Theme);
							currentSceneLoaded = false;
							TSceneCurrent.isOn = false;
							TSceneDefault.isOn = false;
							break;
			}
		}
	}

	private void OnLayoutToggle(Toggle t)
	{
		// Mirrors OnSceneToggle for layout settings, using the layout copies and
		// currentLayoutLoaded.
		if (t != null && t.isOn)
		{
			switch (t.gameObject.name)
			{
			case"Default":	SettingsManager_Layout.Reset();  
							currentLayoutLoaded = false;
							TLayoutCurrent.isOn = false;
							TLayoutTheme.isOn = false;
							break;
			case"Current":	if (!currentLayoutLoaded) 
							{	
								SettingsManager_Layout.Instance.Load(data_Layout_Current);
								currentLayoutLoaded = true;
								TLayoutTheme.isOn = false;
								TLayoutDefault.isOn = false;
							}
							break;
			case"Theme":	SettingsManager_Layout.Instance.Load(data_Layout_Theme);
							currentLayoutLoaded = false;
							TLayoutCurrent.isOn = false;
							TLayoutDefault.isOn = false;
							break;
			}
		}
	}

	public void BackPressed()
	{
		// The back button first leaves the preview, then reverts by whichever button row is
		// showing.
		if (PreviewPane.gameObject.activeInHierarchy)
		{
			StartCoroutine(PreviewAnimation(false));
		}
		else if (RTApplyRevertStandard.gameObject.activeInHierarchy)
		{
			ClickRevert();
		}
		else
		{
			ClickRevertThemeOnly();
		}
	}

	//This is for dealing with events where a new clock has been vended to the user
	public void ReloadClockGallery()
	{
		// The names are read before the rebuild because indices shift: with [A, C, B] and C active
		// at 1, buying B gives [A, B, C] and index_active becomes 2.
		string s = ClockManager.Instance.ClockCurrent.GetName();
		string active = Clocks[index_active].GetName();

		LoadClocksForDisplay(true);

		index_active = System.Array.FindIndex(Clocks, clk => clk.GetName() == active);
		// Shows the clock that was on screen as not current, so it gets the default-theme state.
		ShowClockWithName(s, false);
	}

	public void InsureCurrentClockIsOwned()
	{
		// Runs only after the opening copies exist; if the loaded clock is unowned, the clock and
		// settings are put back.
		if(is_data_safe && !BillingManager.IsSkuOwned(ClockManager.Instance.ClockCurrent.GetSku()))
		{
			ClockManager.Revert();
			SettingsManager_Layout.Instance.Load(data_Layout_Current);
			SettingsManager_Scene.Instance.Load(data_Scene_Current);
		}
	}

	//This toggles the theme deleter image
	public void ClickDeleteMode()
	{
		// Shows or hides every custom theme's delete marker and tints the mode icon red while on
		// and white while off.
		flag_deleteMode = !flag_deleteMode;
		foreach(Image x in saves_delete_images)
		{
			x.gameObject.SetActive(flag_deleteMode);
		}

		if (flag_deleteMode)
		{
			IDeleteMode.color = new Color(1f,0f,0f);
		}
		else
		{
			IDeleteMode.color = new Color(1f,1f,1f);
		}
	}
	
	public void PrepareToHide()
	{
		//Revert the clock the way other out of proper menus will be acting

		//save state data here
		hold_clock = ClockManager.GetCurrentData();
		hold_layout = SettingsManager_Layout.Instance.GetData();
		hold_scene = SettingsManager_Scene.Instance.GetData();

		ClockManager.Revert();
		SettingsManager_Layout.Instance.Load(data_Layout_Current);
		SettingsManager_Scene.Instance.Load(data_Scene_Current);
	}

	public void RestoreToPreHiddenState()
	{
		//Restore the clock to its pre-hidden state
		ClockManager.LoadSettingsFromData(hold_clock, false);
		SettingsManager_Layout.Instance.Load(hold_layout);
		SettingsManager_Scene.Instance.Load(hold_scene);
	}

}
