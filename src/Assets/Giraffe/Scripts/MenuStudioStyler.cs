/*
 * Builds and runs a clock style editor that is drawn twice, once in a portrait layout and once in
 * a landscape layout. BuildMenuFromClock creates one list button per styleable item in both
 * layouts: the whole clock first, then each group followed by its parts. What a click on an item
 * does depends on the tool mode. Brush selects the item. Bolt copies the clicked item's style,
 * glow and shadows onto the selected item. Eyedrop copies the selected item's settings onto the
 * clicked item. RefreshUI reads the selected item and syncs the glow toggles, style buttons and
 * shadow controls in both layouts. ClearMenus nulls every per-clock array, so BuildMenuFromClock
 * has to run before any click handler.
 */
using MiviRo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuStudioStyler : MonoBehaviour, GiraffeUtilities.ISpecialVisibility {
    public RectTransform RTListParentPort;
    public RectTransform RTListParentLand;
    public RectTransform RTCoverPort;
    public RectTransform RTCoverLand;
    public Color CNotSelected;
    public Color CPartialSelected;
    public Color CTotalSelected;
    public GameObject BPrototypeA;
    public GameObject BPrototypeB;
    public GameObject BPrototypeC;
    public Button BBrushP;
    public Button BBoltP;
    public Button BEyedropP;
    public Button BBrushL;
    public Button BBoltL;
    public Button BEyedropL;
    public Button BStyleGhostP;
    public Button BStyleShadeP;
    public Button BStyleSolidP;
    public Button BStyleGhostL;
    public Button BStyleShadeL;
    public Button BStyleSolidL;
    public RectTransform RTShadowsP;
    public RectTransform RTShadowsL;
    public RectTransform RTStyleContentP;
    public RectTransform RTStyleContentL;
    public Toggle ToShadowP;
    public Toggle ToShadowL;
    public GiraffeUtilities.BetterToggleGroup ToGrGlowP;
    public GiraffeUtilities.BetterToggleGroup ToGrGlowL;
    public Toggle ToGlowBrightP;
    public Toggle ToGlowBrighterP;
    public Toggle ToGlowNeonP;
    public Toggle ToGlowBrightL;
    public Toggle ToGlowBrighterL;
    public Toggle ToGlowNeonL;
    public RectTransform PreviewPane;
    public RectTransform RegularPane;

    /// <summary>
    /// The portrait, landscape and styleables arrays are parallel: a given index refers to the same
    /// item in all three.
    /// </summary>
    private Button[] styleable_item_buttonsPort;
    private Button[] styleable_item_buttonsLand;
    private IStyleable[] styleables;
    /// <summary>
    /// group_indexes[g] lists the item indexes of group g's parts, and index_indexes[g] is the item
    /// index of group g's own row. Example: a clock with two groups of 2 parts and 1 part gives
    /// rows 0 clock, 1 group, 2-3 parts, 4 group, 5 part. That yields group_indexes {{2,3},{5}} and
    /// index_indexes {1,4}.
    /// </summary>
    private int[][] group_indexes;
    private int[] index_indexes;

    /// <summary>
    /// Holds the part indexes tinted as partial while a group is selected, and is null otherwise.
    /// DeselectSelected reads it to know which tints to reset.
    /// </summary>
    private int[] partial_selected_indexes;

    private StyleMode mode;
    /// <summary>
    /// A value of -1 means nothing is selected; the first item click hides the covers.
    /// </summary>
    private int selected_index;
    /// <summary>
    /// Set while PreviewAnimation runs, so that a second flip waits instead of rotating the panes
    /// at the same time.
    /// </summary>
    private bool anim_flag;
    /// <summary>
    /// Guards ClearMenus against being entered again while it is destroying buttons.
    /// </summary>
    private bool isDestroyingButtons;

    private enum StyleMode {
        EyeDrop = 0, PaintBrush = 1, Bolt = 2
    }

    /// <summary>
    /// Both glow toggle groups report to the same handler, so a change in either layout updates the
    /// selected item.
    /// </summary>
    void Start() {
        ToGrGlowL.OnChange += ToggleGlowLevel;
        ToGrGlowP.OnChange += ToggleGlowLevel;
    }
    public void BuildMenuFromClock(ClockActual clock) {
        // Buttons left from a previously built clock are destroyed before the arrays are
        // reallocated.
        ClearMenus();
        RegularPane.gameObject.SetActive(true);
        PreviewPane.gameObject.SetActive(false);
        // These rotations match the start state of PreviewAnimation(true): the regular pane faces
        // front and the preview pane is turned away.
        RegularPane.localRotation = Quaternion.Euler(0, 0, 0);
        PreviewPane.localRotation = Quaternion.Euler(0, 180, 0);
        anim_flag = false;
        // Each slot holds one list row. The loop below fills the slot at ind for the clock, for
        // every group and for every part.
        styleable_item_buttonsPort = new Button[clock.GetPartCount()];
        styleable_item_buttonsLand = new Button[clock.GetPartCount()];
        styleables = new IStyleable[styleable_item_buttonsPort.Length];
        group_indexes = new int[clock.Groups.Length][];
        index_indexes = new int[group_indexes.Length];
        partial_selected_indexes = null;

        //Resize all the scrollables as appropriate per component count
        RTListParentPort.sizeDelta = new Vector2(RTListParentPort.sizeDelta.x, styleables.Length * 60);
		RTListParentLand.sizeDelta = new Vector2(RTListParentLand.sizeDelta.x, styleables.Length * 60);

        //Build the menu
        int ind = 0;
        int group = 0;
        int part = 0;
        // Button type 0 is used for the clock, 1 for each group and 2 for each part; the type
        // picks the prototype.
        AddItemToList(0, clock, ind);
        ind++;
        foreach (ClockPartGroup g in clock.Groups) {
            AddItemToList(1, g, ind);
            group_indexes[group] = new int[g.Parts.Length];
            index_indexes[group] = ind;
            ind = ind + 1;
            foreach (ClockPart p in g.Parts) {
                AddItemToList(2, p, ind);
                group_indexes[group][part] = ind;
                ind = ind + 1;
                part = part + 1;
            }
            group = group + 1;
            // The part counter restarts for each group because each group_indexes row is per
            // group.
            part = 0;
        }

        // A fresh menu starts in brush mode with nothing selected, and the tool tints show brush
        // as the active tool.
        mode = StyleMode.PaintBrush;
        selected_index = -1;
        BBoltP.image.color = CNotSelected;
        BBrushP.image.color = CTotalSelected;
        BEyedropP.image.color = CNotSelected;
        BBoltL.image.color = CNotSelected;
        BBrushL.image.color = CTotalSelected;
        BEyedropL.image.color = CNotSelected;
        ToggleCovers(true);
    }
    void ToggleCovers(bool newState) {
        RTCoverLand.gameObject.SetActive(newState);
        RTCoverPort.gameObject.SetActive(newState);
    }
    /// <summary>
    /// Makes the portrait row from a prototype, then clones it for landscape. Both rows report the
    /// same index to ClickComponent and are stored at that index in the parallel arrays.
    /// </summary>
    private void AddItemToList(int button_type, IStyleable styleable, int index) {
        //Determine what type of button to make
        Button item_button;
        switch (button_type) {
            case 0:
                item_button = Instantiate(BPrototypeA).GetComponent<Button>();
                break;
            case 1:
                item_button = Instantiate(BPrototypeB).GetComponent<Button>();
                break;
            default:
                item_button = Instantiate(BPrototypeC).GetComponent<Button>();
                break;
        }

        //Setup the button and parent it
        item_button.GetComponentInChildren<Text>().text = styleable.GetName();
        item_button.image.color = CNotSelected;
        item_button.gameObject.SetActive(true);
        // The landscape copy is cloned after the label and tint are set, so it inherits both.
        Button landButton = Instantiate(item_button.gameObject).GetComponent<Button>();
        item_button.transform.SetParent(RTListParentPort, false);
        landButton.transform.SetParent(RTListParentLand, false);
        // The lambda captures the parameter, which is a new variable on each call, so every button
        // reports its own row.
        item_button.onClick.AddListener(() => ClickComponent(index));
        landButton.onClick.AddListener(() => ClickComponent(index));
        Vector2 anchoredPos = item_button.GetComponent<RectTransform>().anchoredPosition;
        // Rows stack downward from the top at 60 units each; index 3 sits at y = -180.
        item_button.GetComponent<RectTransform>().anchoredPosition = new Vector2(anchoredPos.x, -60.0f * index);
        landButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(anchoredPos.x, -60.0f * index);

        styleable_item_buttonsPort[index] = item_button;
        styleable_item_buttonsLand[index] = landButton;
        styleable_item_buttonsPort[index].image.color = CNotSelected;
        styleable_item_buttonsLand[index].image.color = CNotSelected;
        styleables[index] = styleable;
    }
    public void ClearMenus() {
        // Returns immediately if a clear is already in progress.
        if (isDestroyingButtons) { return; }
        isDestroyingButtons = true;
        if (styleable_item_buttonsPort != null) {
            foreach (Button b in styleable_item_buttonsPort) {
                Destroy(b.gameObject);
            }
        }
        if (styleable_item_buttonsLand != null) {
            foreach (Button b in styleable_item_buttonsLand) {
                Destroy(b.gameObject);
            }
        }
        styleable_item_buttonsLand = null;
        styleable_item_buttonsPort = null;
        styleables = null;
        group_indexes = null;
        index_indexes = null;
        partial_selected_indexes = null;
        isDestroyingButtons = false;
    }
    /// <summary>
    /// Routes an item click according to the current tool mode.
    /// </summary>
    private void ClickComponent(int index) {
        // The covers disappear on the first click after a build.
        if (selected_index == -1) {
            ToggleCovers(false);
        }
        switch (mode) {
            case StyleMode.PaintBrush:
                // In brush mode the previous selection's tints are cleared before the new item is
                // tinted.
                if (selected_index != -1) {
                    DeselectSelected();
                }
                Select(index);
                break;
            // Bolt copies from the clicked item onto the selected one, then refreshes because the
            // values shown in the panel changed.
            case StyleMode.Bolt:
                styleables[selected_index].SetStyle(styleables[index].GetStyle());
                styleables[selected_index].SetGlow(styleables[index].GetGlowLevel());
                styleables[selected_index].SetShadowsActive(styleables[index].AreShadowsActive());
                RefreshUI();
                break;
            // Eyedrop copies the selected item's settings onto the clicked item; the selection and
            // the panel stay as they are.
            case StyleMode.EyeDrop:
                styleables[index].SetStyle(styleables[selected_index].GetStyle());
                styleables[index].SetGlow(styleables[selected_index].GetGlowLevel());
                styleables[index].SetShadowsActive(styleables[selected_index].AreShadowsActive());
                break;
        }
    }
    private void Select(int index) {
        // Scrolls both style panels back to the top for the new selection.
        RTStyleContentL.anchoredPosition = new Vector2(0, 0);
        RTStyleContentP.anchoredPosition = new Vector2 (0, 0);
        selected_index = index;
        styleable_item_buttonsPort[index].image.color = CTotalSelected;
        styleable_item_buttonsLand[index].image.color = CTotalSelected;
        ClockManager.FocusOnComponent(styleables[index].GetTransform(), styleables[index].GetSuggestedZoom(), false, false);
        // Index 0 is the whole clock, so every other row is tinted as partially selected.
        if (index == 0) {
            for(int i = 1; i < styleables.Length; i++) {
                styleable_item_buttonsPort[i].image.color = CPartialSelected;
                styleable_item_buttonsLand[i].image.color = CPartialSelected;
            }
            RefreshUI();
        } else {
            // t counts groups and c counts the partial slots written. If the index is a group row,
            // that group's parts are tinted and recorded. A part row matches no entry and only has
            // its own tint.
            int t = 0;
            int c = 0;
            foreach (int k in index_indexes) {
                if (index == k) {
                    partial_selected_indexes = new int[group_indexes[t].Length];
                    foreach (int partIndex in group_indexes[t]) {
                        partial_selected_indexes[c] = partIndex;
                        styleable_item_buttonsPort[partIndex].image.color = CPartialSelected;
                        styleable_item_buttonsLand[partIndex].image.color = CPartialSelected;
                        c++;
                    }
                    RefreshUI();
                    return;
                }
                t++;
            }
            RefreshUI();
        }
    }
    /// <summary>
    /// Clears the focus offset before flipping to the preview pane. ClickPreviewWindow refocuses on
    /// the selected item when it flips back.
    /// </summary>
    public void ClickPreview() {
        ClockManager.ResetFocusOffsetToZero();
        StartCoroutine(PreviewAnimation(true));
    }
    public void ClickPreviewWindow() {
        if (selected_index > -1) {
            ClockManager.FocusOnComponent(styleables[selected_index].GetTransform(), styleables[selected_index].GetSuggestedZoom(), false, false);
        }
        StartCoroutine(PreviewAnimation(false));
    }
    /// <summary>
    /// Over 0.25 s, the two panes turn 180 degrees about y in opposite directions. At 0.125 s both
    /// panes are edge-on, and the active pane is swapped then. Example: at 0.1 s the progress is
    /// 0.4, so the regular pane turning out has reached 72 degrees.
    /// </summary>
    IEnumerator PreviewAnimation(bool ToPreview) {
        // Waits for any flip that is already running to finish.
        while (anim_flag) {
            yield return null;
        }
        anim_flag = true;
        bool mid_flag = false;
        Quaternion start_rotation;
        Quaternion end_rotation;
        if (ToPreview) {
            start_rotation = Quaternion.Euler(0, 0, 0);
            end_rotation = Quaternion.Euler(0, 180, 0);
            // The pane being turned away stays active for the first half of the flip.
            RegularPane.gameObject.SetActive(true);
            PreviewPane.gameObject.SetActive(false);
        } else {
            start_rotation = Quaternion.Euler(0, 180, 0);
            end_rotation = Quaternion.Euler(0, 0, 0);
            RegularPane.gameObject.SetActive(false);
            PreviewPane.gameObject.SetActive(true);
        }
        float time_elapsed = 0.0f;
        while (time_elapsed < 0.25f) {
            RegularPane.localRotation = Quaternion.Lerp(start_rotation, end_rotation, time_elapsed / 0.25f);
            PreviewPane.localRotation = Quaternion.Lerp(end_rotation, start_rotation, time_elapsed / 0.25f);
            if (!mid_flag && time_elapsed >= 0.125f) {
                RegularPane.gameObject.SetActive(!ToPreview);
                PreviewPane.gameObject.SetActive(ToPreview);
                mid_flag = true;
            }
            time_elapsed += Time.deltaTime;
            yield return null;
        }
        // Snaps to the exact end rotations, because the last frame's progress can be below 1.
        RegularPane.localRotation = end_rotation;
        PreviewPane.localRotation = start_rotation;

        anim_flag = false;
    }
    /// <summary>
    /// If the clock row was selected, every row is reset. If a group was selected, its recorded
    /// parts are reset. The selection is cleared either way.
    /// </summary>
    private void DeselectSelected() {
        styleable_item_buttonsPort[selected_index].image.color = CNotSelected;
        styleable_item_buttonsLand[selected_index].image.color = CNotSelected;
        if (selected_index == 0) {
            for (int i = 0; i < styleables.Length; i++) {
                styleable_item_buttonsPort[i].image.color = CNotSelected;
                styleable_item_buttonsLand[i].image.color = CNotSelected;
            }
        }else if (partial_selected_indexes != null) {
            foreach(int i in partial_selected_indexes) {
                styleable_item_buttonsPort[i].image.color = CNotSelected;
                styleable_item_buttonsLand[i].image.color = CNotSelected;
            }
        }
        partial_selected_indexes = null;
        selected_index = -1;
    }
    /// <summary>
    /// Keeps the current styles and returns to the clock studio menu. ClickRevert does the same but
    /// calls Revert first.
    /// </summary>
    public void ClickApply() {
        ClearMenus();
        ClockManager.CleanForPerformance();
        ClockManager.ResetFocusOffsetToZero();
        GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MClockStudio);
    }
    public void ClickRevert() {
        ClearMenus();
        ClockManager.Revert();
        ClockManager.CleanForPerformance();
        ClockManager.ResetFocusOffsetToZero();
        GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MClockStudio);
    }
    /// <summary>
    /// Each tool button tints itself as selected and the other two as not selected in both layouts,
    /// then switches the mode.
    /// </summary>
    public void ClickEyeDrop() {
        BBoltP.image.color = CNotSelected;
        BBrushP.image.color = CNotSelected;
        BEyedropP.image.color = CTotalSelected;
        BBoltL.image.color = CNotSelected;
        BBrushL.image.color = CNotSelected;
        BEyedropL.image.color = CTotalSelected;
        mode = StyleMode.EyeDrop;
    }
    public void ClickBolt() {
        BBoltP.image.color = CTotalSelected;
        BBrushP.image.color = CNotSelected;
        BEyedropP.image.color = CNotSelected;
        BBoltL.image.color = CTotalSelected;
        BBrushL.image.color = CNotSelected;
        BEyedropL.image.color = CNotSelected;
        mode = StyleMode.Bolt;
    }
    public void ClickBrush() {
        BBoltP.image.color = CNotSelected;
        BBrushP.image.color = CTotalSelected;
        BEyedropP.image.color = CNotSelected;
        BBoltL.image.color = CNotSelected;
        BBrushL.image.color = CTotalSelected;
        BEyedropL.image.color = CNotSelected;
        mode = StyleMode.PaintBrush;
    }
    /// <summary>
    /// Glow levels 0, 1 and 2 turn on the Bright, Brighter and Neon toggles respectively. Any other
    /// level leaves the toggles unchanged.
    /// </summary>
    private void RefreshUI() {
        switch (styleables[selected_index].GetGlowLevel()) {
            case 0:
                ToGlowBrightL.isOn = true;
                ToGlowBrightP.isOn = true;
                ToGlowBrighterL.isOn = false;
                ToGlowBrighterP.isOn = false;
                ToGlowNeonL.isOn = false;
                ToGlowNeonP.isOn = false;
                break;
            case 1:
                ToGlowBrighterL.isOn = true;
                ToGlowBrighterP.isOn = true;
                ToGlowBrightL.isOn = false;
                ToGlowBrightP.isOn = false;
                ToGlowNeonL.isOn = false;
                ToGlowNeonP.isOn = false;
                break;
            case 2:
                ToGlowNeonL.isOn = true;
                ToGlowNeonP.isOn = true;
                ToGlowBrightL.isOn = false;
                ToGlowBrightP.isOn = false;
                ToGlowBrighterL.isOn = false;
                ToGlowBrighterP.isOn = false;
                break;
        }
        // Every style hides the shadow controls. Only Solid then shows them again, after setting
        // the toggles from the item.
        switch (styleables[selected_index].GetStyle()) {
            case ClockPartStyle.Ghost:
                SetStyleButtonState(BStyleGhostP, BStyleGhostL, true);
                SetStyleButtonState(BStyleShadeP, BStyleShadeL, false);
                SetStyleButtonState(BStyleSolidP, BStyleSolidL, false);
                ToggleShadowControls(false);
                break;
            case ClockPartStyle.Shade:
                SetStyleButtonState(BStyleShadeP, BStyleShadeL, true);
                SetStyleButtonState(BStyleGhostP, BStyleGhostL, false);
                SetStyleButtonState(BStyleSolidP, BStyleSolidL, false);
                ToggleShadowControls(false);
                break;
            case ClockPartStyle.Solid:
                SetStyleButtonState(BStyleSolidP, BStyleSolidL, true);
                SetStyleButtonState(BStyleGhostP, BStyleGhostL, false);
                SetStyleButtonState(BStyleShadeP, BStyleShadeL, false);
                ToggleShadowControls(false);
                // Re-applies active shadows to the item and mirrors the state onto both shadow
                // toggles.
                if (styleables[selected_index].AreShadowsActive()) {
                    styleables[selected_index].SetShadowsActive(true);
                    ToShadowP.isOn = true;
                    ToShadowL.isOn = true;
                } else {
                    ToShadowP.isOn = false;
                    ToShadowL.isOn = false;
                }
                ToggleShadowControls(true);
                break;
        }
    }
    /// <summary>
    /// The button for the current style is disabled and tinted as selected, so it can't be pressed
    /// again.
    /// </summary>
    private void SetStyleButtonState(Button styleButtonP, Button styleButtonL, bool active) {
        styleButtonL.interactable = !active;
        styleButtonP.interactable = !active;
        if (active) {
            styleButtonL.image.color = CTotalSelected;
            styleButtonP.image.color = CTotalSelected;
        } else {
            styleButtonL.image.color = CNotSelected;
            styleButtonP.image.color = CNotSelected;
        }
    }
    /// <summary>
    /// The style panel is 320 tall when the shadow row is shown and 220 when it is hidden; the
    /// width stays 260.
    /// </summary>
    private void ToggleShadowControls(bool visible) {
        if (visible) {
            RTStyleContentL.sizeDelta = new Vector2(260, 320);
            RTStyleContentP.sizeDelta = new Vector2(260, 320);
        } else {
            RTStyleContentL.sizeDelta = new Vector2(260, 220);
            RTStyleContentP.sizeDelta = new Vector2(260, 220);
        }
        RTShadowsL.gameObject.SetActive(visible);
        RTShadowsP.gameObject.SetActive(visible);
    }
    /// <summary>
    /// Code 0 sets Solid, 1 sets Shade and any other value sets Ghost.
    /// </summary>
    public void ClickStyle(int buttonCode) {
        if (buttonCode == 0) {
            styleables[selected_index].SetStyle(ClockPartStyle.Solid);
        } else if (buttonCode == 1) {
            styleables[selected_index].SetStyle(ClockPartStyle.Shade);
        } else {
            styleables[selected_index].SetStyle(ClockPartStyle.Ghost);
        }
        RTStyleContentL.anchoredPosition = new Vector2(0, 0);
        RTStyleContentP.anchoredPosition = new Vector2(0, 0);
        RefreshUI();
    }
    /// <summary>
    /// Only a toggle that was turned on changes the glow, and it is matched by its GameObject name.
    /// A null toggle or one turned off only triggers a refresh. The glow is set only when it
    /// differs from the current level.
    /// </summary>
    public void ToggleGlowLevel(Toggle T) {
        if (T != null && T.isOn) {
            switch (T.name) {
                case "Bright":
                    if (styleables[selected_index].GetGlowLevel() != 0) {
                        styleables[selected_index].SetGlow(0);
                    }
                    break;
                case "Brighter":
                    if (styleables[selected_index].GetGlowLevel() != 1) {
                        styleables[selected_index].SetGlow(1);
                    }
                    break;
                case "Neon":
                    if (styleables[selected_index].GetGlowLevel() != 2) {
                        styleables[selected_index].SetGlow(2);
                    }
                    break;
            }
        }
        RefreshUI();
    }
    /// <summary>
    /// Copies the value onto whichever layout's toggle did not raise the event: landscape if it is
    /// inactive in the hierarchy, otherwise portrait. The value is then applied to the item.
    /// </summary>
    public void ToggleShadows(bool DrawShadows) {
        if (!ToShadowL.gameObject.activeInHierarchy) {
            ToShadowL.isOn = DrawShadows;
        } else {
            ToShadowP.isOn = DrawShadows;
        }
        styleables[selected_index].SetShadowsActive(DrawShadows);
        RefreshUI();
    }
    /// <summary>
    /// Flips back from the preview if it is showing; otherwise applies the changes and leaves.
    /// </summary>
    public void BackPressed() {
        if (PreviewPane.gameObject.activeInHierarchy) {
            StartCoroutine(PreviewAnimation(false));
        } else {
            ClickApply();
        }
    }

    //GiraffeUtilities.ISpecialVisibility METHODS
    public void PrepareToHide() {
        // The edited clock is saved before Revert, so RestoreToPreHiddenState can reload the
        // edits.
        hold_clock = ClockManager.GetCurrentData();
        ClockManager.ResetFocusOffsetToZero();
        ClockManager.Revert();
    }
    public void RestoreToPreHiddenState() {
        // Reloads the saved data and refocuses on the selected item, if there is one.
        ClockManager.LoadSettingsFromData(hold_clock, false);
        if(selected_index > -1) {
            ClockManager.FocusOnComponent(styleables[selected_index].GetTransform(), styleables[selected_index].GetSuggestedZoom(), false, false);
        }
    }
    /// <summary>
    /// Holds the clock data snapshot taken by PrepareToHide.
    /// </summary>
    private byte[][][] hold_clock;
}
