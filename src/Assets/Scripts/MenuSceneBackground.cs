/*
 * Drives a menu for choosing the scene background from stock image packs or user-imported images,
 * with per-orientation placement and rotation toggles, a brightness slider, a flip-over preview
 * and in-app purchase of packs. LoadMenu snapshots the scene settings for later reverting, then
 * SwitchMenuMode resets the shared UI and fills the chosen tab; paging runs through the shared
 * page_index, while active_index is -1 at stock group level and otherwise holds the opened group.
 * Picking an image writes it to SettingsManager_Scene with CW0/Clip defaults for both
 * orientations, and ConfigureToggleGroups then syncs the toggles; toggle changes write back
 * through the OnChange handlers. ClickApply saves persistent state, while ClickRevert,
 * InsureImageOwnership and PrepareToHide reload the snapshot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GiraffeUtilities;

/// <summary>
/// Items are shown six to a page: BSelectableItems and IItemImages are indexed by slot 0-5, and
/// every paging calculation multiplies page_index by 6.
/// </summary>
public class MenuSceneBackground : MonoBehaviour, ISpecialVisibility
{
    /// <summary>
    /// Indexed by stock group position: LoadStockGroupPage and LoadStockImageByName read the entry
    /// at the same index as stock_groups, so this array needs at least as many entries as there are
    /// groups, in the same order.
    /// </summary>
    public static string[] STOCK_SKUS = {"img_free", "img_pro", "img_space", "img_nature"};

    public PersistenceManager PersMan;
    /// <summary>
    /// Tint pairs used both for the three nav buttons and for highlighting the chosen item slot.
    /// </summary>
    public Color CSelected, CUnselected;
    public Text TNoItemsAvailable;

    private enum UIBehaviour
    {
        Imported = 0,
        Stock = 1,
        Special = 2
    }

    // Inspector fields.
    
    public Button[] BSelectableItems;
    public Image[] IItemImages;
    /// <summary>
    /// Imported image names split into pages of six; the last page is padded with nulls, which
    /// LoadImageThumbsForCurrentPage treats as empty slots.
    /// </summary>
    private string[][] imported_images;
    /// <summary>
    /// Meaning depends on context: the stock group index at group level, the thumb page inside an
    /// opened group, or the page of imported images.
    /// </summary>
    private int page_index;
    public Button BPrev, BNext;
    public BetterToggleGroup ToGrPlacement_P, ToGrPlacement_L, ToGrRotation_P, ToGrRotation_L;
    public Toggle ToPlacement_P_Clip, ToPlacement_P_Fit, ToPlacement_P_Stretch, ToPlacement_P_Raw;
    public Toggle ToPlacement_L_Clip, ToPlacement_L_Fit, ToPlacement_L_Stretch, ToPlacement_L_Raw;
    public Toggle ToRotation_P_CW0, ToRotation_P_CW90, ToRotation_P_CW180, ToRotation_P_CW270;
    public Toggle ToRotation_L_CW0, ToRotation_L_CW90, ToRotation_L_CW180, ToRotation_L_CW270;
    /// <summary>
    /// Highlighted slot button; the next selection tints it back to CUnselected before highlighting
    /// its own button.
    /// </summary>
    private Button current_selection;
    public Button BMainFeature;
    public Text TMainFeature;
    public Button BNavImported, BNavStock, BNavSpecial;
    public RectTransform RTGroupImported, RTGroupStock, RTGroupSpecial;
    public RectTransform RTDynaImported, RTDynaStock, RTDynaSpecial;
    public RectTransform RTGroupSelectable;
    public Text T_Buy;
    public RectTransform PreviewPane, RegularPane;
    public GameObject GOApply, GOStore, GOBuy;
    public Slider Sl_Brightness;

    // Instance variables.
    private byte[][] revert_scene_data;
    private UIBehaviour behaviour;
    private TextAsset[] stock_groups;
    /// <summary>
    /// -1 means the stock tab shows whole groups; otherwise it is the index of the opened group and
    /// of its SKU in STOCK_SKUS.
    /// </summary>
    private int active_index;
    private TextAsset[] stock_group_thumbs;
    /// <summary>
    /// Set while PreviewAnimation runs so a second flip waits instead of fighting over the pane
    /// rotations.
    /// </summary>
    private bool anim_flag;
    /// <summary>
    /// last_sku is the pack of the last picked image, or "C" for an imported one; current_sku is
    /// the pack shown on the group page and is what ClickBuy purchases.
    /// </summary>
    private string last_sku, current_sku;


    /// <summary>
    /// Takes the place of BNavStock while a group is open; ToggleStockUp always shows exactly one
    /// of the two.
    /// </summary>
    public Button BStockUp;

    // Start is called before the first frame update
    void Start()
    {
        // Portrait and landscape groups share one handler each, which tells the orientation apart
        // by the toggle's parent object name.
        ToGrPlacement_P.OnChange += OnPlacementToggleChange;
        ToGrPlacement_L.OnChange += OnPlacementToggleChange;
        ToGrRotation_P.OnChange += OnRotationToggleChange;
        ToGrRotation_L.OnChange += OnRotationToggleChange;
    }

    /// <summary>
    /// The snapshot must be taken first, before any other step here writes to the scene settings,
    /// so revert returns to the state the menu opened with.
    /// </summary>
    public void LoadMenu()
    {
        // Keep reversion state on load.
        revert_scene_data = SettingsManager_Scene.Instance.GetData();
        

        // Load last scene configuration.
        RegularPane.gameObject.SetActive(true);
        PreviewPane.gameObject.SetActive(false);
        // Regular at 0 and preview at 180 degrees is the same end state PreviewAnimation leaves
        // after flipping back; the cleared anim_flag lets the next flip start at once.
        RegularPane.transform.localRotation = Quaternion.Euler(0, 0, 0);
        PreviewPane.transform.localRotation = Quaternion.Euler(0, 180, 0);
        anim_flag = false;
        GOApply.SetActive(true);

        // In Unity, assigning Slider.value raises onValueChanged, so OnBrightnessValueChanged may
        // receive the stored value again if it is wired to this slider.
        Sl_Brightness.value = SettingsManager_Scene.GetBrightness();

        // Load Stock menu.
        SwitchMenuMode(UIBehaviour.Stock);
        // Called after the mode switch so the toggles match the stored strategies whatever tab
        // opens.
        ConfigureToggleGroups();

    }

    public void PrepareStockMenu()
    {
        
        // Groups are fetched again on every entry to the stock tab, and the first group is shown.
        stock_groups = SettingsManager_Scene.GetStockGroups();
        LoadStockGroupPage(0);
    }

    /// <summary>
    /// Key 0 opens Stock and 1 opens Imported; any other key opens Special, so key numbers do not
    /// follow the enum values.
    /// </summary>
    public void ClickMainNavKey(int key)
    {
        if (key == 0)
            SwitchMenuMode(UIBehaviour.Stock);
        else if (key == 1)
            SwitchMenuMode(UIBehaviour.Imported);
        else
            SwitchMenuMode(UIBehaviour.Special);
    }

    /// <summary>
    /// Every nav color, group, dynamic panel, item slot and the delete mode are reset first, then
    /// only the chosen mode's elements are switched on; Special loads no content.
    /// </summary>
    private void SwitchMenuMode(UIBehaviour new_mode)
    {
        behaviour = new_mode;
        // Clear coloration.
        BNavImported.image.color = CUnselected;
        BNavStock.image.color = CUnselected;
        BNavSpecial.image.color = CUnselected;
        
        // Disable all groups.
        RTGroupImported.gameObject.SetActive(false);
        RTGroupStock.gameObject.SetActive(false);
        RTGroupSpecial.gameObject.SetActive(false);

        RTGroupSelectable.gameObject.SetActive(false);

        // Disable buttons.
        RTDynaImported.gameObject.SetActive(false);
        RTDynaStock.gameObject.SetActive(false);
        RTDynaSpecial.gameObject.SetActive(false);


        BNavImported.interactable = true;
        BNavStock.interactable = true;
        BNavSpecial.interactable = true;

        // Restores BNavStock in case a stock group was open when the tab changed.
        ToggleStockUp(false);

        ClearItems();

        // Leave delete mode.
        foreach (Image i in I_DeleteImages)
            i.gameObject.SetActive(false);
        flag_deleteMode = false;
        I_DeleteMode.color = new Color(1f, 1f, 1f);

        // Configure relevant item(s).
        switch (behaviour)
        {
            case UIBehaviour.Imported:
                RTGroupSelectable.gameObject.SetActive(true);
                BNavImported.image.color = CSelected;
                BNavImported.interactable = false;
                RTGroupImported.gameObject.SetActive(true);
                RTDynaImported.gameObject.SetActive(true);
                PrepareImportMenu();
            break;

            case UIBehaviour.Stock:
                // Set before PrepareStockMenu so navigation starts at group level.
                active_index = -1;
                BNavStock.image.color = CSelected;
                BNavStock.interactable = false;
                RTGroupStock.gameObject.SetActive(true);
                RTDynaStock.gameObject.SetActive(true);
                PrepareStockMenu();
            break;

            case UIBehaviour.Special:
                BNavSpecial.image.color = CSelected;
                BNavSpecial.interactable = false;
                RTGroupSpecial.gameObject.SetActive(true);
                RTDynaSpecial.gameObject.SetActive(true);
            break;
        }
    }

    /// <summary>
    /// At group level each page is one whole group: its feature image, its name plus " Pack", and a
    /// buy or store panel depending on ownership of its SKU.
    /// </summary>
    private void LoadStockGroupPage(int index)
    {
        RTGroupStock.gameObject.SetActive(true);
        RTGroupSelectable.gameObject.SetActive(false);
        active_index = -1;
        page_index = index;

        // Free previously loaded feature.
        if (BMainFeature.image.sprite != null)
        {
            Destroy(BMainFeature.image.sprite.texture);
            Destroy(BMainFeature.image.sprite);
        }

        // Load and display feature.
        TMainFeature.text = stock_groups[index].name + " Pack";
        // The 1x1 size is a placeholder; LoadImage resizes the texture to the decoded image.
        Texture2D i = new Texture2D(1, 1);
        i.LoadImage(stock_groups[index].bytes);
        // Rect covers the whole texture and the pivot is centered.
        BMainFeature.image.sprite = Sprite.Create(i, new Rect(new Vector2(0, 0), new Vector2(i.width, i.height)), new Vector2(0.5f, 0.5f));
        BMainFeature.image.preserveAspect = true;
        // Listeners are cleared so repeated page loads do not stack several ClickStockGroup calls
        // on one button.
        BMainFeature.onClick.RemoveAllListeners();
        BMainFeature.onClick.AddListener(() => {
            ClickStockGroup();
        });

        ConfigureNavigationForIndex();

        // Check for store item.
        current_sku = STOCK_SKUS[index];
        // Unowned: the panel shows the price, except "img_pro", which shows the store object
        // instead; an empty price string turns into "STORE UNAVAILABLE". Owned packs hide the
        // panel.
        if (!BillingManager.IsSkuOwned(STOCK_SKUS[index]))
        {
            GOBuy.gameObject.SetActive(true);
            GOStore.gameObject.SetActive(false);
            RTDynaStock.gameObject.SetActive(true);
            T_Buy.text = BillingManager.GetPriceForSku(STOCK_SKUS[index]);
            if (STOCK_SKUS[index].Equals("img_pro"))
            {
                GOBuy.gameObject.SetActive(false);
                GOStore.gameObject.SetActive(true);
            }
            else if (T_Buy.text.Length == 0)
                T_Buy.text = "STORE UNAVAILABLE";
        } else {
            RTDynaStock.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Rebuilds the imported pages and shows page 0. Example: 13 names give CeilToInt(13/6f) = 3
    /// pages; names 0-5 fill page 0, 6-11 page 1, and name 12 lands in slot 0 of page 2 with slots
    /// 1-5 left null.
    /// </summary>
    public void PrepareImportMenu()
    {
        ClearItems();

        string[] imported_source = SettingsManager_Scene.GetImportedImages();

        // With no names the array has length 0 and page 0 is never allocated, hence the guards
        // below.
        imported_images = new string[Mathf.CeilToInt(imported_source.Length / 6f)][];
        int index = 0;
        int local = 0;

        if (imported_images.Length > 0)
            imported_images[0] = new string[6];

        foreach (string element in imported_source)
        {
            // A new page is started only when the seventh name arrives, so a count that is a
            // multiple of six (such as 12) gives no empty trailing page.
            if (local % 6 == 0 && local > 0)
            {
                index++;
                imported_images[index] = new string[6];
                local = 0;
            }

            imported_images[index][local] = element;
            local++;
        }



        // Load page index.
        page_index = 0;

        // With no pages, thumbnail loading is skipped because imported_images[0] does not exist.
        if (imported_source.Length == 0)
        {
            TNoItemsAvailable.gameObject.SetActive(true);
        } else
            LoadImageThumbsForCurrentPage(false);

        ConfigureNavigationForIndex();
        ConfigureToggleGroups();
    }

    /// <summary>
    /// Hides all six slots, drops their listeners and destroys each slot's sprite texture before
    /// clearing the sprite reference.
    /// </summary>
    private void ClearItems()
    {
        TNoItemsAvailable.gameObject.SetActive(false);

        // Clear six buttons and images.
        foreach (Button b in BSelectableItems)
        {
            b.gameObject.SetActive(false);
            b.onClick.RemoveAllListeners();
        }

        foreach (Image i in IItemImages)
        {
            if (i.sprite != null && i.sprite.texture != null)
                Destroy(i.sprite.texture);
            i.sprite = null;
        }
    }

    /// <summary>
    /// Skips the first 6 * page_index thumbs by counting k and fills slots from j = 0. Example:
    /// page_index 1 skips k 0-5, fills slots 0-5 from k 6-11 and stops when k reaches 12; null or
    /// unnamed assets hide their slot but still use a position.
    /// </summary>
    private void LoadImageThumbsForCurrentStockGroupPage()
    {
        RTGroupStock.gameObject.SetActive(false);
        RTGroupSelectable.gameObject.SetActive(true);

        int j = 0;
        int k = 0;

        foreach (TextAsset t in stock_group_thumbs)
        {
            if (k >= 6 * page_index) {

                if (t != null && t.name.Length > 0) {

                    // Realize texture.
                    Texture2D i = new Texture2D(1, 1);
                    i.LoadImage(t.bytes);

                    // A copy per iteration so each listener captures its own slot number rather
                    // than the changing j.
                    int temp = j;
                    IItemImages[j].sprite = Sprite.Create(i, new Rect(new Vector2(0, 0), new Vector2(i.width, i.height)), new Vector2(0.5f, 0.5f));
                    // The button's object name carries the thumb name; LoadStockImageByName reads
                    // it back to build the image path.
                    BSelectableItems[j].gameObject.name = t.name;
                    BSelectableItems[j].onClick.RemoveAllListeners();
                    BSelectableItems[j].onClick.AddListener(() => {
                        LoadStockImageByName(temp);
                    }); 
                    BSelectableItems[j].gameObject.SetActive(true);
                    BSelectableItems[j].image.color = CUnselected;
                } else {
                    BSelectableItems[j].gameObject.SetActive(false);
                }

                j++;
            }
            k++;

            // Stop once full page has been populated.
            if (k >= 6 * page_index + 6)
                break;
        }

        // Slots past the end of the group's thumbs are hidden.
        while (j < 6) {
            BSelectableItems[j].gameObject.SetActive(false);
            j++;
        }
    }

    /// <summary>
    /// Handed to ShowMenu by ClickApply and ClickRevert; dropping the asset arrays before
    /// UnloadUnusedAssets lets the group and thumb TextAssets be unloaded.
    /// </summary>
    public void ThoroughClean()
    {
        // Clear six buttons and images.
        ClearItems();
        stock_groups = null;
        stock_group_thumbs = null;

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// With select_last set, the last filled slot on the page is highlighted and made
    /// current_selection; this only tints the button and does not apply the image to the scene.
    /// </summary>
    private void LoadImageThumbsForCurrentPage(bool select_last)
    {
        int index = 0;
        Button last_valid = null;

        foreach (string img_name in imported_images[page_index])
        {
            if (img_name != null && img_name.Length > 0) {
                // Load texture.
                int temp = index;
                // The slot's object name holds the image name that LoadImageByName later applies
                // or deletes files for.
                IItemImages[index].sprite = SettingsManager_Scene.GetThumbSprite(img_name);
                BSelectableItems[index].gameObject.name = img_name;
                BSelectableItems[index].onClick.RemoveAllListeners();
                BSelectableItems[index].onClick.AddListener(() => {
                    LoadImageByName(temp);
                });
                BSelectableItems[index].gameObject.SetActive(true);
                BSelectableItems[index].image.color = CUnselected;

                last_valid = BSelectableItems[index];
            } else
                BSelectableItems[index].gameObject.SetActive(false);

            index++;
        }

        if (last_valid != null && select_last) {
            current_selection = last_valid;
            last_valid.image.color = CSelected;
        }

    }

    /// <summary>
    /// The group's page index becomes active_index and page_index restarts at 0 for paging through
    /// its thumbs.
    /// </summary>
    public void ClickStockGroup()
    {
        active_index = page_index;
        page_index = 0;
        stock_group_thumbs = SettingsManager_Scene.GetThumbsForStockGroup(stock_groups[active_index].name);
        LoadImageThumbsForCurrentStockGroupPage();
        ConfigureNavigationForIndex();
        ToggleStockUp(true);
    }

    private void ToggleStockUp(bool b)
    {
        BStockUp.gameObject.SetActive(b);
        BNavStock.gameObject.SetActive(!b);
    }

    /// <summary>
    /// Goes back to the page of the opened group; LoadStockGroupPage sets active_index back to -1.
    /// </summary>
    public void ClickBStockUp()
    {
        ToggleStockUp(false);
        LoadStockGroupPage(active_index);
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
    /// Flips over 0.25 s, turning the two panes in opposite directions and swapping which one is
    /// active at 0.125 s, when Lerp from 0 to 180 degrees gives 90 and both panes are edge-on.
    /// </summary>
    IEnumerator PreviewAnimation(bool ToPreview)
    {
        // Wait while other animation is running.
        while (anim_flag)
            yield return null;
        anim_flag = true;

        bool mid_flag = false;
        Quaternion start_rotation, end_rotation;

        if (ToPreview) {
            start_rotation = Quaternion.Euler(0, 0, 0);
            end_rotation = Quaternion.Euler(0, 180, 0);

            // The starting pane is forced visible so the flip starts from a consistent state.
            RegularPane.gameObject.SetActive(true);
            PreviewPane.gameObject.SetActive(false);
        } else {
            start_rotation = Quaternion.Euler(0, 180, 0);
            end_rotation = Quaternion.Euler(0, 0, 0);
            RegularPane.gameObject.SetActive(false);
            PreviewPane.gameObject.SetActive(true);
        }

        float time_elapsed = 0f;
        while (time_elapsed < 0.25f) {
            
            RegularPane.localRotation = Quaternion.Lerp(start_rotation, end_rotation, time_elapsed/0.25f);
            PreviewPane.localRotation = Quaternion.Lerp(end_rotation, start_rotation, time_elapsed/0.25f);

            if (!mid_flag && time_elapsed >= 0.125f) {
                RegularPane.gameObject.SetActive(!ToPreview);
                PreviewPane.gameObject.SetActive(ToPreview);
                mid_flag = true;
            }

            // Time advances by frame; the loop ends on the first frame at or past 0.25 s, and the
            // rotations are then snapped to their exact end values.
            time_elapsed+= Time.deltaTime;
            yield return null;
        }

        RegularPane.localRotation = end_rotation;
        PreviewPane.localRotation = start_rotation;

        anim_flag = false;
        yield break; // Explicit return.
    }

    /// <summary>
    /// Unowned pack images are still applied to the scene as a preview, but Apply is hidden;
    /// InsureImageOwnership can later roll such a choice back through last_sku.
    /// </summary>
    private void LoadStockImageByName(int index)
    {
        last_sku = STOCK_SKUS[active_index];

        if (current_selection != null)
            current_selection.image.color = CUnselected;

        current_selection = BSelectableItems[index];
        current_selection.image.color = CSelected;

        if (BillingManager.IsSkuOwned(last_sku))
        {
            GOApply.gameObject.SetActive(true);
        } else {
            GOApply.gameObject.SetActive(false);
        }

        // The stock path is group name, "/", thumb name; both orientations are reset to CW0
        // rotation and Clip placement.
        SettingsManager_Scene.SetNewStockImage(stock_groups[active_index].name + "/" + current_selection.gameObject.name, SettingsManager_Scene.RotationStrategy.CW0, SettingsManager_Scene.PlacementStrategy.Clip, SettingsManager_Scene.RotationStrategy.CW0, SettingsManager_Scene.PlacementStrategy.Clip);
        ConfigureToggleGroups();
    }

    /// <summary>
    /// Shows BPrev and BNext by mode. Stock image level example with 13 thumbs: pages 0 and 1 show
    /// Next (6 &lt; 13, 12 &lt; 13), page 2 hides it (18 is not &lt; 13). The Special tab leaves
    /// both buttons unchanged.
    /// </summary>
    private void ConfigureNavigationForIndex()
    {
        switch (behaviour) {
            case UIBehaviour.Imported:
                // Ex: 2/5.
                if (page_index == imported_images.Length - 1 || imported_images.Length == 0)
                    BNext.gameObject.SetActive(false);
                else
                    BNext.gameObject.SetActive(true);

                if (page_index == 0)
                    BPrev.gameObject.SetActive(false);
                else
                    BPrev.gameObject.SetActive(true);
            break;

            case UIBehaviour.Stock:
                if (active_index <= -1) {
                    // Group-level.

                    if (page_index == stock_groups.Length - 1 || stock_groups.Length == 0)
                        BNext.gameObject.SetActive(false);
                    else
                        BNext.gameObject.SetActive(true);

                    if (page_index == 0)
                        BPrev.gameObject.SetActive(false);
                    else
                        BPrev.gameObject.SetActive(true);
                } else {
                    // Image level.
                    if (page_index * 6 + 6 < stock_group_thumbs.Length)
                        BNext.gameObject.SetActive(true);
                    else
                        BNext.gameObject.SetActive(false);

                    if (page_index == 0)
                        BPrev.gameObject.SetActive(false);
                    else
                        BPrev.gameObject.SetActive(true);
                }
            break;

            case UIBehaviour.Special:

            break;
        }
    }



    /// <summary>
    /// Does nothing until the store has loaded and the pack has a price; the load lock is ended in
    /// PurchaseCallback.
    /// </summary>
    public void ClickBuy()
    {
        if (!BillingManager.Instance.StoreLoaded)
            return;
        if (BillingManager.GetPriceForSku(current_sku).Length == 0)
            return;
        GiraffeUIManager.StartLoadLock();
        BillingManager.PurchaseItem(current_sku, PurchaseCallback);
    }

    /// <summary>
    /// Any result other than "0" is taken as a completed purchase and hides the buy panel.
    /// </summary>
    private void PurchaseCallback(string result)
    {
        GiraffeUIManager.EndLoadLock(GetComponent<RectTransform>());
        if (!result.Equals("0"))
        {
            RTDynaStock.gameObject.SetActive(false);
            AndroidRelay.PostToast("Purchase successful; images unlocked! Thank you.");
        }
        else
            AndroidRelay.PostToast("Transaction incomplete.");
    }

    /// <summary>
    /// There is no bounds check here, so paging relies on ConfigureNavigationForIndex having hidden
    /// BNext on the last page; ClickPreviousPage relies on BPrev being hidden on page 0.
    /// </summary>
    public void ClickNextPage() {
        page_index++;
        switch (behaviour) {
            case UIBehaviour.Imported:
                LoadImageThumbsForCurrentPage(false);
            break;

            case UIBehaviour.Stock:
                if (active_index <= -1)
                    LoadStockGroupPage(page_index);
                else
                    LoadImageThumbsForCurrentStockGroupPage();
            break;

            case UIBehaviour.Special:
            break;
        }
        ConfigureNavigationForIndex();
    }

    public void ClickPreviousPage() {
        page_index--;
        switch (behaviour) {
            case UIBehaviour.Imported:
                LoadImageThumbsForCurrentPage(false);
            break;

            case UIBehaviour.Stock:
                if (active_index <= -1)
                    LoadStockGroupPage(page_index);
                else
                    LoadImageThumbsForCurrentStockGroupPage();
            break;

            case UIBehaviour.Special:
            break;
        }
        ConfigureNavigationForIndex();
    }

    /// <summary>
    /// The request goes to the Android side and this method returns right after sending it.
    /// </summary>
    public void ClickImportNewImage()
    {
        // Load menu in queue.
        SettingsManager_Scene.PrepareForImport();
        AndroidRelay.CallAndroidFunction("RequestImageFromAndroid");
    }

    /// <summary>
    /// Saves before switching menus, and the callback frees the loaded assets.
    /// </summary>
    public void ClickApply()
    {
        PersMan.SavePersistentState();
        GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MSceneStudio, ThoroughClean);
    }

    /// <summary>
    /// Loads the snapshot back without saving, then leaves like ClickApply.
    /// </summary>
    public void ClickRevert()
    {
        SettingsManager_Scene.Instance.Load(revert_scene_data);
        GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MSceneStudio, ThoroughClean);
    }

    /// <summary>
    /// Same paging as PrepareImportMenu, but it jumps to the last page (index) and highlights the
    /// last name. Example: 7 names give page_index 1 holding one name; it also ends a load lock.
    /// </summary>
    public void NotifyOfNewImport()
    {
        string[] imported_source = SettingsManager_Scene.GetImportedImages();

        imported_images = new string[Mathf.CeilToInt(imported_source.Length / 6f)][];
        int index = 0;
        int local = 0;

        if (imported_images.Length > 0)
            imported_images[0] = new string[6];

        foreach (string element in imported_source)
        {
            if (local % 6 == 0 && local > 0)
            {
                index++;
                imported_images[index] = new string[6];
                local = 0;
            }

            imported_images[index][local] = element;
            local++;
        }



        // Load page index.
        page_index = index;

        if (imported_source.Length == 0)
        {
            TNoItemsAvailable.gameObject.SetActive(true);
        } else {
            TNoItemsAvailable.gameObject.SetActive(false);
            LoadImageThumbsForCurrentPage(true);
        }

        ConfigureNavigationForIndex();

        GiraffeUIManager.EndLoadLock(GetComponent<RectTransform>());
    }

    /// <summary>
    /// Only the toggle being turned on is handled, so the off event from the group's previous
    /// toggle writes nothing. A parent named "P" means portrait, any other parent landscape;
    /// unknown toggle names fall back to Raw.
    /// </summary>
    private void OnPlacementToggleChange(Toggle t)
    {
        if (t != null && t.isOn)
        {
            bool portrait = t.transform.parent.gameObject.name.Equals("P");

            switch (t.gameObject.name)
            {
                case "Fit":
                    SettingsManager_Scene.SetNewPlacementStrategy(SettingsManager_Scene.PlacementStrategy.Fit, portrait);
                break;

                case "Stretch":
                    SettingsManager_Scene.SetNewPlacementStrategy(SettingsManager_Scene.PlacementStrategy.Stretch, portrait);
                break;

                case "Clip":
                    SettingsManager_Scene.SetNewPlacementStrategy(SettingsManager_Scene.PlacementStrategy.Clip, portrait);
                break;

                default:
                    SettingsManager_Scene.SetNewPlacementStrategy(SettingsManager_Scene.PlacementStrategy.Raw, portrait);
                break;
            }
        }
    }

    /// <summary>
    /// Same rules as placement: only the turned-on toggle counts, and unmatched names fall back to
    /// CW0.
    /// </summary>
    private void OnRotationToggleChange(Toggle t)
    {
        if (t != null && t.isOn)
        {

            bool portrait = t.transform.parent.gameObject.name.Equals("P");

            switch (t.gameObject.name)
            {
                case "CW90":
                    SettingsManager_Scene.SetNewRotationStrategy(SettingsManager_Scene.RotationStrategy.CW90, portrait);
                break;

                case "CW180":
                    SettingsManager_Scene.SetNewRotationStrategy(SettingsManager_Scene.RotationStrategy.CW180, portrait);
                break;

                case "CW270":
                    SettingsManager_Scene.SetNewRotationStrategy(SettingsManager_Scene.RotationStrategy.CW270, portrait);
                break;

                default:
                    SettingsManager_Scene.SetNewRotationStrategy(SettingsManager_Scene.RotationStrategy.CW0, portrait);
                break;
            }
        }
    }

    /// <summary>
    /// Outside the preview, back behaves like Apply and keeps the changes.
    /// </summary>
    public void BackPressed()
    {
        if (PreviewPane.gameObject.activeInHierarchy) {
            // Leave previewing..
            StartCoroutine(PreviewAnimation(false));
        } else {
            ClickApply();
        }
    }
    
    /// <summary>
    /// Only the current orientation's groups are interactive; since ConfigureToggleGroups skips
    /// non-interactable toggles, only that orientation's toggles get synced.
    /// </summary>
    public void OnOrientationChange(bool is_portrait)
    {
        ToGrPlacement_L.ToggleInteractive(!is_portrait);
        ToGrRotation_L.ToggleInteractive(!is_portrait);

        ToGrPlacement_P.ToggleInteractive(is_portrait);
        ToGrRotation_P.ToggleInteractive(is_portrait);

        ConfigureToggleGroups();
    }

    /// <summary>
    /// Turns on the toggle matching each stored strategy; strategies without a case map to Raw or
    /// CW0, and non-interactable toggles keep their current state.
    /// </summary>
    public void ConfigureToggleGroups()
    {
        // Portrait.
        switch (SettingsManager_Scene.GetPlacementStrategy(true))
        {
            case SettingsManager_Scene.PlacementStrategy.Clip:
                if (ToPlacement_P_Clip.interactable)
                    ToPlacement_P_Clip.isOn = true;
            break;

            case SettingsManager_Scene.PlacementStrategy.Fit:
                if (ToPlacement_P_Fit.interactable)
                    ToPlacement_P_Fit.isOn = true;
            break;

            case SettingsManager_Scene.PlacementStrategy.Stretch:
                if (ToPlacement_P_Stretch.interactable)
                    ToPlacement_P_Stretch.isOn = true;
            break;

            default:
                if (ToPlacement_P_Raw.interactable)
                    ToPlacement_P_Raw.isOn = true;
            break;
        }

        // Landscape
        switch (SettingsManager_Scene.GetPlacementStrategy(false))
        {
            case SettingsManager_Scene.PlacementStrategy.Clip:
                if (ToPlacement_L_Clip.interactable)
                    ToPlacement_L_Clip.isOn = true;
            break;

            case SettingsManager_Scene.PlacementStrategy.Fit:
                if (ToPlacement_L_Fit.interactable)
                    ToPlacement_L_Fit.isOn = true;
            break;

            case SettingsManager_Scene.PlacementStrategy.Stretch:
                if (ToPlacement_L_Stretch.interactable)
                    ToPlacement_L_Stretch.isOn = true;
            break;

            default:
                if (ToPlacement_L_Raw.interactable)
                    ToPlacement_L_Raw.isOn = true;
            break;
        }


        // Portrait.
        switch (SettingsManager_Scene.GetRotationStrategy(true))
        {
            case SettingsManager_Scene.RotationStrategy.CW90:
                if (ToRotation_P_CW90.interactable)
                    ToRotation_P_CW90.isOn = true;
            break;

            case SettingsManager_Scene.RotationStrategy.CW180:
                if (ToRotation_P_CW180.interactable)
                    ToRotation_P_CW180.isOn = true;
            break;

            case SettingsManager_Scene.RotationStrategy.CW270:
                if (ToRotation_P_CW270.interactable)
                    ToRotation_P_CW270.isOn = true;
            break;

            default:
                if (ToRotation_P_CW0.interactable)
                    ToRotation_P_CW0.isOn = true;
            break;
        }

        switch (SettingsManager_Scene.GetRotationStrategy(false))
        {
            case SettingsManager_Scene.RotationStrategy.CW90:
                if (ToRotation_L_CW90.interactable)
                    ToRotation_L_CW90.isOn = true;
            break;

            case SettingsManager_Scene.RotationStrategy.CW180:
                if (ToRotation_L_CW180.interactable)
                    ToRotation_L_CW180.isOn = true;
            break;

            case SettingsManager_Scene.RotationStrategy.CW270:
                if (ToRotation_L_CW270.interactable)
                    ToRotation_L_CW270.isOn = true;
            break;

            default:
                if (ToRotation_L_CW0.interactable)
                    ToRotation_L_CW0.isOn = true;
            break;
        }
    }

    /// <summary>
    /// Reverts the scene when the last picked stock image belongs to an unowned pack; no selection
    /// and imported choices ("C") are skipped. Clearing last_sku makes the revert happen once.
    /// </summary>
    public void InsureImageOwnership()
    {
        if (last_sku != null && last_sku.Length > 0 && !BillingManager.IsSkuOwned(last_sku) && !last_sku.Equals("C"))
        {
            SettingsManager_Scene.Instance.Load(revert_scene_data);
            last_sku = null;
        }
    }

    /// <summary>
    /// Brightness is written straight through on every slider change.
    /// </summary>
    public void OnBrightnessValueChanged(float value)
    {
        SettingsManager_Scene.SetNewBrightness(value);
    }

    // Delete Modality.
    private bool flag_deleteMode;
    public Image[] I_DeleteImages;
    public Button B_DeleteMode;
    public Image I_DeleteMode;
    /// <summary>
    /// In delete mode, removes the image's ".binary" and "_T.binary" files under Images/Imported
    /// and calls DeletionSafetyProtocol; any exception only shows a toast. Otherwise the image is
    /// applied with CW0/Clip defaults.
    /// </summary>
    private void LoadImageByName(int index)
    {
        if (flag_deleteMode)
        {
            // Delete image.
            try
            {
                System.IO.File.Delete(Application.persistentDataPath + "/Images/Imported/" + BSelectableItems[index].gameObject.name + ".binary");
                System.IO.File.Delete(Application.persistentDataPath + "/Images/Imported/" + BSelectableItems[index].gameObject.name + "_T" + ".binary");
                SettingsManager_Scene.DeletionSafetyProtocol(BSelectableItems[index].gameObject.name);
            } catch (System.Exception) {
                AndroidRelay.PostToast("Delete FAILED");
            }
            

            // PrepareImportMenu rebuilds the pages and returns to page 0.
            PrepareImportMenu();
            flag_deleteMode = false;
            // The flag is cleared first so this toggle turns it back on: delete mode stays active,
            // overlays shown and icon red, after each deletion.
            ClickDeleteMode();
        }
        else
        {
            // "C" marks an imported choice, which InsureImageOwnership skips, and Apply is always
            // available for it.
            last_sku = "C";
            GOApply.SetActive(true);
            if (current_selection != null)
                current_selection.image.color = CUnselected;

            current_selection = BSelectableItems[index];
            current_selection.image.color = CSelected;



            SettingsManager_Scene.SetNewImportedImage(current_selection.gameObject.name, SettingsManager_Scene.RotationStrategy.CW0, SettingsManager_Scene.PlacementStrategy.Clip, SettingsManager_Scene.RotationStrategy.CW0, SettingsManager_Scene.PlacementStrategy.Clip);
            ConfigureToggleGroups();
        }
    }

    /// <summary>
    /// Flips delete mode and the per-slot overlays; the icon is tinted red while it is on and white
    /// when off.
    /// </summary>
    public void ClickDeleteMode()
    {
        flag_deleteMode = !flag_deleteMode;
        foreach (Image i in I_DeleteImages)
            i.gameObject.SetActive(flag_deleteMode);
        if (flag_deleteMode)
            I_DeleteMode.color = new Color(1f, 0f, 0f);
        else
            I_DeleteMode.color = new Color(1f, 1f, 1f);
    }

    /// <summary>
    /// PrepareToHide stores the current settings and shows the snapshot; RestoreToPreHiddenState
    /// loads the stored settings back, so it depends on PrepareToHide having run first.
    /// </summary>
    private byte[][] hold_scene;
    public void PrepareToHide()
    {
        hold_scene = SettingsManager_Scene.Instance.GetData();
        SettingsManager_Scene.Instance.Load(revert_scene_data);
    }

    public void RestoreToPreHiddenState()
    {
        SettingsManager_Scene.Instance.Load(hold_scene);
    }
}
