/*
 * Builds a paint menu for a clock, with one colored button row for the face, each part group and
 * each part, in both a portrait list and a landscape list. Each row index points at the same entry
 * in the button, swatch and paintable arrays. Clicking a row acts according to the current mode:
 * brush selects it, bolt copies the selected item's color onto it, and eyedrop loads its color
 * into the picker and the selection. Colors from the picker reach ReceiveColor and repaint the
 * selection. ClockManager handles focusing, reverting and snapshotting around hiding, and a
 * coroutine flips between the regular and preview panes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using MiviRo;
using GiraffeUtilities;
using LostPolygon.uLiveWallpaper.Runtime.Android;

public class MenuStudioPainter : MonoBehaviour, ISpecialVisibility, ISimplePaintReceiver{
	public RectTransform RTListParentPort, RTListParentLand;
	public RectTransform RTCoverPort, RTCoverLand;
	public Color CNotSelected, CPartialSelected, CTotalSelected;
	public GameObject BPrototypeA, BPrototypeB, BPrototypeC;
	public Button BBrushP, BBoltP, BEyedropP;
	public Button BBrushL, BBoltL, BEyedropL;
	public GiraffeSimpleColorPickerController PainterController;

	public RectTransform PreviewPane;
	public RectTransform RegularPane;

	//These arrays are paired.
	private Button[] paintable_item_buttonsPort;
	/// <summary>
	/// Index 0 is the face, then each group followed directly by its parts, in the order of
	/// clock.Groups.
	/// </summary>
	private Button[] paintable_item_buttonsLand;
	private IPaintable[] paintables;
	//This is a convenience set of references to the above.
	private Image[] paintable_colorsPort;
	private Image[] paintable_colorsLand;

	//This jagged array is effectively a group to indexes array.
	private int[][] group_indexes;
	//This helps us quickly determine what kind of component we are selecting.
	private int[] index_indexes;
	/// <summary>
	/// Holds the row indexes of the parts in the currently selected group, and is null when the
	/// face, a single part or nothing is selected.
	/// </summary>
	private int[] partial_selected_indexes = null;

	private PaintMode mode;
	/// <summary>
	/// A value of -1 means nothing is selected; ClickComponent, ReceiveColor and the refocus calls
	/// all check for this before indexing paintables.
	/// </summary>
	private int selected_index;

	/// <summary>
	/// Set while PreviewAnimation runs, so a second flip waits instead of rotating the panes at the
	/// same time.
	/// </summary>
	private bool anim_flag = false;
	private bool isDestroyingButtons = false;

	/// <summary>
	/// Snapshot of the clock data taken by PrepareToHide and reloaded by RestoreToPreHiddenState.
	/// </summary>
	private byte[][][] hold_clock;

	private enum PaintMode {
		EyeDrop,
		PaintBrush,
		Bolt
	}

	public void BuildMenuFromClock (ClockActual clock) {
		//Make sure the color picker knows to send any colors it's getting to us.
		GetComponent<GiraffeSimpleColorReceiver>().Painter = this;

		//Set up preview/regular pane visibility.
		RegularPane.gameObject.SetActive(true);
		PreviewPane.gameObject.SetActive(false);
		RegularPane.localRotation = Quaternion.Euler(0f, 0f, 0f);
		PreviewPane.localRotation = Quaternion.Euler(0f, 180f, 0f);
		anim_flag = false;

		ClearMenus();

		//Build arrays
		paintable_item_buttonsPort = new Button[clock.GetPartCount()];
		paintable_item_buttonsLand = new Button[clock.GetPartCount()];
		paintable_colorsPort = new Image[paintable_item_buttonsLand.Length];
		paintable_colorsLand = new Image[paintable_item_buttonsLand.Length];
		paintables = new IPaintable[paintable_item_buttonsPort.Length];
		group_indexes = new int[clock.Groups.Length][];
		index_indexes = new int[group_indexes.Length];

		partial_selected_indexes = null;

		// Each row is 60 units tall, matching the -60 * index offset applied in AddItemToList.
		RTListParentPort.sizeDelta = new Vector2(RTListParentPort.sizeDelta.x, paintables.Length * (60f));
		RTListParentLand.sizeDelta = new Vector2(RTListParentLand.sizeDelta.x, paintables.Length * (60f));

		//These three variables are used for accessing the arrays by group index.
		int comparison_index = 0;

		int group_counter = 0;
		int group_component_counter = 0;

		//Add the face as an item in the list first.
		AddItemToList(0, clock, comparison_index);
		comparison_index++;

		foreach(ClockPartGroup group in clock.Groups){
			//Build lists for index lookups, so we can better paint groups.
			//Then add it to the interface.
			AddItemToList(1, group, comparison_index);
			group_indexes[group_counter] = new int[group.Parts.Length];
			index_indexes[group_counter] = comparison_index;
			comparison_index++;

			foreach(ClockPart part in group.Parts){
				AddItemToList(2, part, comparison_index);
				group_indexes[group_counter][group_component_counter] = comparison_index;
				comparison_index++;

				group_component_counter++;
			}

			group_counter++;
			// Restarted for each group, because part slots are positions inside that group's own
			// array.
			group_component_counter = 0;
		}

		// The brush mode starts active with no selection, so the first row clicked becomes the
		// selection.
		mode = PaintMode.PaintBrush;

		selected_index = -1;
		//This is the same behavior as ClickBrush(), except without the toggling of paint mode on/off.
		//We want it ON when bringing up the menu.
		BBoltP.image.color = CNotSelected;
		BBrushP.image.color = CTotalSelected;
		BEyedropP.image.color = CNotSelected;
		BBoltL.image.color = CNotSelected;
		BBrushL.image.color = CTotalSelected;
		BEyedropL.image.color = CNotSelected;

		//No component is selected, so there's no reason to allow clicking off elsewhere.
		ToggleCovers(true);
	}

	private void ToggleCovers(bool newState){
		RTCoverLand.gameObject.SetActive(newState);
		RTCoverPort.gameObject.SetActive(newState);
	}

	//Adds a colored button with label to the scrollview..
	private void AddItemToList(int button_type, IPaintable paintable, int index){
		Button newItemPort, newItemLand;
		switch (button_type){
			case 0:
				newItemPort = Instantiate(BPrototypeA).GetComponent<Button>();
				break;
			case 1:
				newItemPort = Instantiate(BPrototypeB).GetComponent<Button>();
				break;
			default:
				newItemPort = Instantiate(BPrototypeC).GetComponent<Button>();
				break;
		}

		newItemPort.GetComponentInChildren<Text>().text = paintable.GetName();
		newItemPort.image.color = CNotSelected;
		newItemPort.gameObject.SetActive(true);

		
		// The landscape copy is cloned after the label, color and active state are set so it
		// inherits them, and each copy gets its own click listener below.
		newItemLand = Instantiate(newItemPort.gameObject).GetComponent<Button>();

		newItemPort.transform.SetParent(RTListParentPort, false);
		newItemLand.transform.SetParent(RTListParentLand, false);
		// The lambda captures this call's index parameter, so every row reports its own position.
		newItemPort.onClick.AddListener(delegate{ClickComponent(index);});
		newItemLand.onClick.AddListener(delegate{ClickComponent(index);});
		//Position the list items vertically by index.
		Vector2 anchoredPos = newItemPort.GetComponent<RectTransform>().anchoredPosition;
		newItemPort.GetComponent<RectTransform>().anchoredPosition = new Vector2(anchoredPos.x, -60f * index);
		newItemLand.GetComponent<RectTransform>().anchoredPosition = new Vector2(anchoredPos.x, -60f * index);

		paintable_item_buttonsPort[index] = newItemPort;
		paintable_item_buttonsLand[index] = newItemLand;

		//Make sure they're not selected.
		paintable_item_buttonsPort[index].image.color = CNotSelected;
		paintable_item_buttonsLand[index].image.color = CNotSelected;

		//Grab color container images.
		paintable_colorsPort[index] = paintable_item_buttonsPort[index].GetComponentInChildren<ImageContainer>(true).Contents;
		paintable_colorsLand[index] = paintable_item_buttonsLand[index].GetComponentInChildren<ImageContainer>(true).Contents;
		paintable_colorsPort[index].color = paintable.GetColor();
		paintable_colorsLand[index].color = paintable.GetColor();

		paintables[index] = paintable;
	}

	public void ClearMenus(){
		// Guards against re-entry while the buttons are being torn down.
		if (isDestroyingButtons){
			return;
		}
		isDestroyingButtons = true;

		if (paintable_item_buttonsPort != null){
			// Destroy takes effect at the end of the frame, but the arrays are nulled right away
			// so no later call indexes the old rows.
			foreach (Button b in paintable_item_buttonsPort){Destroy(b.gameObject);}
		}
		if (paintable_item_buttonsLand != null){
		foreach (Button b in paintable_item_buttonsLand){Destroy(b.gameObject);}
		}

		paintable_item_buttonsLand = null;
		paintable_item_buttonsPort = null;
		paintables = null;
		group_indexes = null;
		index_indexes = null;
		partial_selected_indexes = null;

		isDestroyingButtons = false;
	}

	public void ClickPreview(){
		ClockManager.ResetFocusOffsetToZero();
		StartCoroutine(PreviewAnimation(true));
	}

	public void ClickPreviewWindow(){
		// ClickPreview reset the focus offset, so leaving the preview refocuses the camera on the
		// selection if there is one.
		if (selected_index > -1){
			ClockManager.FocusOnComponent(paintables[selected_index].GetTransform(), paintables[selected_index].GetSuggestedZoom(), false, false);
		}
		StartCoroutine(PreviewAnimation(false));
	}

	//Flips between the regular and preview panes.
	IEnumerator PreviewAnimation(bool ToPreview){
		// Waits for any flip already running to finish before starting this one.
		while (anim_flag){
			yield return null;
		}
		anim_flag = true;
		bool mid_flag = false;
		Quaternion start_rotation, end_rotation;

		if (ToPreview){
			start_rotation = Quaternion.Euler(0f, 0f, 0f);
			end_rotation = Quaternion.Euler(0f, 180f, 0f);
			RegularPane.gameObject.SetActive(true);
			PreviewPane.gameObject.SetActive(false);
		} else {
			start_rotation = Quaternion.Euler(0f, 180f, 0f);
			end_rotation = Quaternion.Euler(0f, 0f, 0f);
			RegularPane.gameObject.SetActive(false);
			PreviewPane.gameObject.SetActive(true);
		}
		float time_elapsed = 0f;
		// Over 0.25 seconds the two panes rotate in opposite directions. At 0.125 s both are
		// edge-on at 90°, which is when the visible pane is swapped, so the change is never seen.
		while (time_elapsed < 0.25f){
			RegularPane.localRotation = Quaternion.Lerp(start_rotation, end_rotation, time_elapsed/0.25f);
			PreviewPane.localRotation = Quaternion.Lerp(end_rotation, start_rotation, time_elapsed/0.25f);
			if (!mid_flag && time_elapsed >= 0.125f){
				RegularPane.gameObject.SetActive(!ToPreview);
				PreviewPane.gameObject.SetActive(ToPreview);
				mid_flag = true;
			}
			time_elapsed += Time.deltaTime;
			yield return null;
		}
		// The loop stops before the lerp factor reaches 1, so the final rotations are set exactly
		// here.
		RegularPane.localRotation = end_rotation;
		PreviewPane.localRotation = start_rotation;
		anim_flag = false;
	}

	//This is the core of the stuff.
	private void ClickComponent(int index){
		// The first selection takes down the covers, and they stay down after that.
		if (selected_index == -1){
			ToggleCovers(false);
		}
		switch (mode){
			case PaintMode.PaintBrush:
				//If something is selected, deselect it first.
				if (selected_index != -1){
					DeselectSelected();
				}
				Select(index);
				PainterController.GoToColor(paintables[index].GetColor());
				break;
			case PaintMode.Bolt:
				//Paint with the color of the currently selected item.
				if (selected_index != -1){
					// Bolt paints the clicked row with the selected item's color and leaves the
					// selection as it is; with nothing selected it does nothing.
					ApplyPaint(index, paintables[selected_index].GetColor());
				}
				break;
			case PaintMode.EyeDrop:
				// Eyedrop moves the picker to the clicked color and copies that color onto the
				// selection if there is one.
				PainterController.GoToColor(paintables[index].GetColor());
				if (selected_index != -1){
					ApplyPaintToSelected(paintables[index].GetColor());
				}
				break;
		}
	}

	private void ApplyPaintToSelected(Color color){
		paintables[selected_index].Paint(color);
		paintable_colorsPort[selected_index].color = color;
		paintable_colorsLand[selected_index].color = color;

		// Painting the face sets every row's swatch to the same color. For a group, its parts'
		// swatches follow; for a single part, partial_selected_indexes is null and only its own
		// swatch changes.
		if (selected_index == 0){
			for (int i = 0; i < paintables.Length; i++){
				paintable_colorsPort[i].color = color;
				paintable_colorsLand[i].color = color;
			}
		} else {
			if (partial_selected_indexes != null){
				foreach (int i in partial_selected_indexes){
					paintable_colorsPort[i].color = color;
					paintable_colorsLand[i].color = color;
				}
			}
		}
	}

	//Applies color to something that isn't selected.
	private void ApplyPaint(int index, Color color){
		paintables[index].Paint(color);
		paintable_colorsPort[index].color = color;
		paintable_colorsLand[index].color = color;

		if (index == 0){
			for (int i = 0; i < paintables.Length; i++){
				paintable_colorsPort[i].color = color;
				paintable_colorsLand[i].color = color;
			}
		} else {
			// Finds which group the row heads by scanning index_indexes. A part row matches no
			// entry, so only its own swatch changes.
			int group_j = 0;
			foreach(int group_index in index_indexes){
				if (index == group_index){
					foreach (int i in group_indexes[group_j]){
						paintable_colorsPort[i].color = color;
						paintable_colorsLand[i].color = color;
					}
					break;
				}
				group_j++;
			}
		}
	}

	//Select a new paint subject. Also highlights components.
	private void Select(int index){
		selected_index = index;
		paintable_item_buttonsPort[index].image.color = CTotalSelected;
		paintable_item_buttonsLand[index].image.color = CTotalSelected;
		ClockManager.FocusOnComponent(paintables[index].GetTransform(), paintables[index].GetSuggestedZoom(), false, false);

		if (index == 0){ //Face -> Highlight all
			// Starts at 1 because row 0, the face, has already been marked as fully selected.
			for (int i = 1; i < paintables.Length; i++){
				paintable_item_buttonsPort[i].image.color = CPartialSelected;
				paintable_item_buttonsLand[i].image.color = CPartialSelected;
			}
		} else { //Group or part.  Highlight necessary components.
			int group_j = 0;
			int group_k = 0;
			foreach(int group_index in index_indexes){
				if (index == group_index){
					// Rebuilt only when a group row is selected, and this is what lets
					// ApplyPaintToSelected and DeselectSelected reach the group's parts.
					partial_selected_indexes = new int[group_indexes[group_j].Length];
					foreach(int i in group_indexes[group_j]){
						partial_selected_indexes[group_k] = i;
						paintable_item_buttonsPort[i].image.color = CPartialSelected;
						paintable_item_buttonsLand[i].image.color = CPartialSelected;
						group_k++;
					}
					break;
				}
				group_j++;
			}
		}
	}

	private void DeselectSelected(){
		paintable_item_buttonsPort[selected_index].image.color = CNotSelected;
		paintable_item_buttonsLand[selected_index].image.color = CNotSelected;

		// Starts at 0 and clears every row, including the face itself.
		if (selected_index == 0){ //Face, Highlight all
			for (int i = 0; i < paintables.Length; i++){
				paintable_item_buttonsPort[i].image.color = CNotSelected;
				paintable_item_buttonsLand[i].image.color = CNotSelected;
			}
		}
		else if (partial_selected_indexes != null) { //Group or part.  Highlight necessary components.
			foreach(int i in partial_selected_indexes){
				paintable_item_buttonsPort[i].image.color = CNotSelected;
				paintable_item_buttonsLand[i].image.color = CNotSelected;
			}
		}
		partial_selected_indexes = null;
		selected_index = -1;
	}

	//Save information and return to the studio menu.
	public void ClickApply(){
		// Leaves the painted state in place and only cleans up the menu and the focus before
		// returning.
		ClearMenus();
		ClockManager.CleanForPerformance();
		ClockManager.ResetFocusOffsetToZero();
		GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MClockStudio);
	}

	//Revert and return to the studio menu.
	public void ClickRevert(){
		ClearMenus();
		// Reverts the clock after the menu is cleared, then runs the same cleanup as ClickApply.
		ClockManager.Revert();
		ClockManager.CleanForPerformance();
		ClockManager.ResetFocusOffsetToZero();
		GiraffeUIManager.ShowMenu(GiraffeUIManager.SInstance.MClockStudio);
	}

	//Sets modes and updates interface.

	public void ClickEyeDrop(){
		BBoltP.image.color = CNotSelected;
		BBrushP.image.color = CNotSelected;
		BEyedropP.image.color = CTotalSelected;
		BBoltL.image.color = CNotSelected;
		BBrushL.image.color = CNotSelected;
		BEyedropL.image.color = CTotalSelected;
		mode = PaintMode.EyeDrop;
	}

	public void ClickBolt(){
		BBoltP.image.color = CTotalSelected;
		BBrushP.image.color = CNotSelected;
		BEyedropP.image.color = CNotSelected;
		BBoltL.image.color = CTotalSelected;
		BBrushL.image.color = CNotSelected;
		BEyedropL.image.color = CNotSelected;
		mode = PaintMode.Bolt;
	}

	public void ClickBrush(){
		BBoltP.image.color = CNotSelected;
		BBrushP.image.color = CTotalSelected;
		BEyedropP.image.color = CNotSelected;
		BBoltL.image.color = CNotSelected;
		BBrushL.image.color = CTotalSelected;
		BEyedropL.image.color = CNotSelected;
		mode = PaintMode.PaintBrush;
	}

	//Called by GiraffeSimpleColorReceiver, when it gets one from the color picker.
	public void ReceiveColor(Color color){
		// Picker colors are ignored while nothing is selected.
		if (selected_index != -1){
			ApplyPaintToSelected(color);
		}
	}

	public void BackPressed(){
		// Back first leaves the preview pane; pressed again from the regular pane, it applies and
		// exits.
		if (PreviewPane.gameObject.activeInHierarchy){
			StartCoroutine(PreviewAnimation(false));
		} else {
			ClickApply();
		}
	}

	public void PrepareToHide(){
		// The current data has to be captured before Revert, otherwise the snapshot would hold the
		// reverted colors.
		hold_clock = ClockManager.GetCurrentData();
		ClockManager.ResetFocusOffsetToZero();
		ClockManager.Revert();
	}

	public void RestoreToPreHiddenState(){
		ClockManager.LoadSettingsFromData(hold_clock, false);
		// Restores the camera focus on the selection, which ResetFocusOffsetToZero cleared in
		// PrepareToHide.
		if (selected_index > -1){
			ClockManager.FocusOnComponent(paintables[selected_index].GetTransform(), paintables[selected_index].GetSuggestedZoom(), false, false);
		}
	}
}
