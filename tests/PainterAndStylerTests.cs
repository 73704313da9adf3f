/*
 * Tests that drive the clock studio's painter and styler menus through HostTest's command runner
 * and check the results on the current clock's parts and on the menu's swatches, highlights and
 * buttons. Every test begins with OpenPainter or OpenStyler, both of which call Start first. The
 * helpers read a part by group and part index, find a menu label, and read the swatch or picker
 * colour. Selection, the Bolt and Eyedrop tools, preview, Apply and Revert are each exercised. The
 * last test checks that applied paint and style come back after a second Start.
 */
using System.Linq;
using MiviRo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The clock painter and styler: selection, brush, bolt, eyedropper, preview, apply/revert, saved data.
public class PainterAndStylerTests : HostTest
{
	/// <summary>
	/// These match the PickColor arguments "1 0 0" and "0 0 1", so painted colours can be compared
	/// exactly.
	/// </summary>
	static readonly Color Red = new Color(1f, 0f, 0f), Blue = new Color(0f, 0f, 1f);

	ClockPart Part(int group, int part)
	{
		return ClockManager.Instance.ClockCurrent.Groups[group].Parts[part];
	}

	/// <summary>
	/// Matches the label text exactly, and First throws if no Text has it, so a missing row fails
	/// the test here.
	/// </summary>
	Text Item(RectTransform menu, string label)
	{
		return menu.GetComponentsInChildren<Text>().First(t => t.text == label);
	}

	Color Swatch(string label)
	{
		// The swatch is the ImageContainer under the label's parent, so it is the colour shown in
		// that label's own row.
		return Item(GiraffeUIManager.SInstance.MStudioPaint, label).transform.parent.GetComponentInChildren<ImageContainer>().Contents.color;
	}

	Color Picker()
	{
		return GiraffeUIManager.SInstance.MStudioPaint.GetComponentInChildren<GiraffeSimpleColorPickerController>().IPreview.color;
	}

	void OpenPainter()
	{
		Start();
		Run("call MenuMain.ClickClockStudio", "frames 2", "call MenuClockStudio.ClickPainter", "frames 2");
	}

	void OpenStyler()
	{
		Start();
		Run("call MenuMain.ClickClockStudio", "frames 2", "call MenuClockStudio.ClickStyler", "frames 2");
	}

	[Fact]
	public void PainterPaintsTheClickedPartWithThePickedColour()
	{
		OpenPainter();
		Color before = Part(0, 1).GetColor();
		Run("call GiraffeSimpleColorPickerController.PickColor 0 0 1");
		Assert.Equal(before, Part(0, 1).GetColor());

		// Clicking a part loads its current colour into the picker and zooms the clock holder to a
		// scale of 2.5.
		Run("click Gear T12S0");
		Assert.Equal(before, Picker());
		Assert.Equal(2.5f, ClockManager.Instance.ClockHolder.localScale.x);

		// The show output names each part with its hex colour, so red appears as #FF0000.
		Assert.Contains("Gear T12S0 #FF0000", Run("call GiraffeSimpleColorPickerController.PickColor 1 0 0", "show Hour Wheel"));
		Assert.Equal(Red, Swatch("Gear T12S0"));
		// Part (0,0) started with the same colour as (0,1), and painting (0,1) leaves it
		// unchanged.
		Assert.Equal(before, Part(0, 0).GetColor());
	}

	[Fact]
	public void PainterGroupPaintsAndHighlightsItsPartsAndTheFacePaintsAll()
	{
		OpenPainter();

		// Clicking a group paints all its parts. Its member rows, such as Gear T10S0, get the
		// partial-selection colour.
		Run("click Minute Wheel", "call GiraffeSimpleColorPickerController.PickColor 0 0 1");

		Assert.Equal(Blue, Part(1, 1).GetColor());
		Assert.Equal(Blue, Swatch("Gear T60S5"));
		Assert.Equal(ClockManager.Instance.Painter.CPartialSelected, Item(GiraffeUIManager.SInstance.MStudioPaint, "Gear T10S0").transform.parent.GetComponent<Image>().color);
		Assert.NotEqual(Blue, Part(0, 0).GetColor());

		// Classic is the face, so it paints every group down to part (7,5) and takes the
		// total-selection colour.
		Run("click Classic", "call GiraffeSimpleColorPickerController.PickColor 1 0 0");

		Assert.Equal(ClockManager.Instance.Painter.CTotalSelected, Item(GiraffeUIManager.SInstance.MStudioPaint, "Classic").transform.parent.GetComponent<Image>().color);
		Assert.Equal(Red, Part(7, 5).GetColor());
		Assert.Equal(Red, Swatch("Gear T30S4"));
		Assert.Equal(Red, Swatch("Minute Wheel"));
	}

	[Fact]
	public void PainterBoltPaintsTheClickedWithTheSelectedColourAndEyedropTheReverse()
	{
		OpenPainter();
		Color crown = Part(6, 0).GetColor();
		Run("click Gear T12S0", "call GiraffeSimpleColorPickerController.PickColor 1 0 0");

		// With red picked for Gear T12S0, Bolt paints whatever is clicked next with that colour,
		// here the Minute Wheel group.
		Run("click Bolt", "click Minute Wheel");

		Assert.Equal(Red, Part(1, 0).GetColor());
		Assert.Equal(Red, Swatch("Gear T10S0"));

		// Eyedrop works the other way round: the clicked Gear T40S8's colour, the crown colour
		// saved above, goes to the selected Gear T12S0 and the picker, and the source stays
		// unchanged.
		Run("click Eyedrop", "click Gear T40S8");

		Assert.Equal(crown, Part(0, 1).GetColor());
		Assert.Equal(crown, Swatch("Gear T12S0"));
		Assert.Equal(crown, Picker());
		Assert.Equal(crown, Part(6, 0).GetColor());
	}

	[Fact]
	public void PainterPreviewResetsTheFocusItsWindowRestoresItBackLeavesIt()
	{
		OpenPainter();
		MenuStudioPainter p = ClockManager.Instance.Painter;
		Transform holder = ClockManager.Instance.ClockHolder;
		Run("click Gear T12S0");

		// The preview resets the zoom to a scale of one, and back_pressed closes it and shows the
		// regular pane again.
		Run("call MenuStudioPainter.ClickPreview", "frames 10");
		Assert.True(p.PreviewPane.gameObject.activeSelf);
		Assert.Equal(Vector3.one, holder.localScale);

		Run("event back_pressed", "frames 10");
		Assert.False(p.PreviewPane.gameObject.activeSelf);
		Assert.True(p.RegularPane.gameObject.activeSelf);

		// Clicking the preview window instead restores the 2.5 focus and centres the part on the
		// clock container to two decimal places.
		Run("call MenuStudioPainter.ClickPreview", "frames 10", "click PreviewWindow", "frames 10");
		Assert.True(p.RegularPane.gameObject.activeSelf);
		Assert.Equal(2.5f, holder.localScale.x);
		Assert.Equal(SettingsManager_Layout.Instance.ClockContainer.position.x, Part(0, 1).transform.position.x, 2);
	}

	[Fact]
	public void PainterApplyKeepsThePaintAndRevertPutsBackTheColoursFromBefore()
	{
		OpenPainter();
		Run("click Gear T12S0", "call GiraffeSimpleColorPickerController.PickColor 1 0 0");

		// Apply returns to the clock studio, keeps the paint and resets the zoom. The painter's
		// buttons are then inactive, so clicking one reports an error.
		Run("click Apply", "frames 1");

		Assert.True(GiraffeUIManager.SInstance.MClockStudio.gameObject.activeSelf);
		Assert.Equal(Red, Part(0, 1).GetColor());
		Assert.Equal(Vector3.one, ClockManager.Instance.ClockHolder.localScale);
		Assert.Contains("error: no active button Gear T12S0", Run("click Gear T12S0"));

		// Revert undoes only the blue paint made in this session, so the red applied earlier
		// stays.
		Run("call MenuClockStudio.ClickPainter", "frames 2", "click Classic", "call GiraffeSimpleColorPickerController.PickColor 0 0 1", "click Revert", "frames 1");

		Assert.Equal(Red, Part(0, 1).GetColor());
		Assert.NotEqual(Blue, Part(0, 0).GetColor());
		Assert.True(GiraffeUIManager.SInstance.MClockStudio.gameObject.activeSelf);
	}

	[Fact]
	public void StylerSetsStyleGlowAndShadowsOfTheSelectedGroup()
	{
		OpenStyler();
		Run("click Hour Wheel");

		// After Ghost is chosen, its button is no longer interactable and the shadows panel is
		// hidden.
		Run("click Ghost");

		Assert.Equal(ClockPartStyle.Ghost, Part(0, 1).GetStyle());
		Assert.Equal("Ghost", Part(0, 1).GetComponent<SpriteRenderer>().material.name);
		Assert.Contains("refused: Ghost is not interactable", Run("click Ghost"));
		Assert.False(ClockManager.Instance.Styler.RTShadowsP.gameObject.activeSelf);

		// Neon gives a glow level of 2. These settings touch only the selected Hour Wheel group,
		// so group 1 keeps its shadows and a glow of 1.
		Run("toggle Glow/Neon", "click Solid", "call MenuStudioStyler.ToggleShadows false");

		Assert.Equal(2, Part(0, 0).GetGlowLevel());
		Assert.Equal("Solid", Part(0, 0).GetComponent<SpriteRenderer>().material.name);
		Assert.False(Part(0, 0).GetComponentInChildren<PartShadow>(true).gameObject.activeSelf);
		Assert.True(Part(1, 0).GetComponentInChildren<PartShadow>(true).gameObject.activeSelf);
		Assert.Equal(1, Part(1, 0).GetGlowLevel());
	}

	[Fact]
	public void StylerSelectionShowsTheItemsStyleGlowAndShadows()
	{
		OpenStyler();
		MenuStudioStyler s = ClockManager.Instance.Styler;
		Run("click Gear T40S8", "click Shade", "toggle Glow/Bright");

		// Selecting a group sets the buttons and toggles from its stored style: Solid is disabled,
		// Bright is on and shadows are shown.
		Run("click Hour Wheel");

		Assert.False(s.BStyleSolidP.interactable);
		Assert.True(s.BStyleShadeP.interactable);
		Assert.True(s.ToGlowBrighterP.isOn);
		Assert.True(s.RTShadowsP.gameObject.activeSelf);
		Assert.True(s.ToShadowP.isOn);

		Run("click Gear T40S8");

		Assert.False(s.BStyleShadeP.interactable);
		Assert.True(s.ToGlowBrightP.isOn);
		Assert.False(s.ToGlowBrighterP.isOn);
		Assert.False(s.RTShadowsP.gameObject.activeSelf);

		// Classic is fully selected, while Crown, as one of its items, is shown as partially
		// selected.
		Run("click Classic");
		Assert.Equal(s.CTotalSelected, Item((RectTransform)s.transform, "Classic").transform.parent.GetComponent<Image>().color);
		Assert.Equal(s.CPartialSelected, Item((RectTransform)s.transform, "Crown").transform.parent.GetComponent<Image>().color);
	}

	[Fact]
	public void StylerBoltGivesTheSelectedTheClickedsStyleAndEyedropTheReverse()
	{
		OpenStyler();
		Run("click Gear T40S8", "call MenuStudioStyler.ToggleShadows false", "click Ghost", "toggle Glow/Neon");

		// In the styler, Eyedrop copies the selected crown's style, glow and shadows onto the
		// clicked group. This is the reverse of the painter's Eyedrop.
		Run("click Eyedrop", "click Minute Wheel");

		Assert.Equal(ClockPartStyle.Ghost, Part(1, 1).GetStyle());
		Assert.Equal(2, Part(1, 1).GetGlowLevel());
		Assert.False(Part(1, 1).AreShadowsActive());

		// Bolt gives the selected crown the clicked Hour Wheel's style, so Solid becomes the
		// current, disabled button.
		Run("click Bolt", "click Hour Wheel");

		Assert.Equal(ClockPartStyle.Solid, Part(6, 0).GetStyle());
		Assert.Equal(1, Part(6, 0).GetGlowLevel());
		Assert.True(Part(6, 0).AreShadowsActive());
		Assert.Equal(ClockPartStyle.Solid, Part(0, 0).GetStyle());
		Assert.False(ClockManager.Instance.Styler.BStyleSolidP.interactable);
	}

	[Fact]
	public void StylerRevertPutsBackTheStyleFromBefore()
	{
		OpenStyler();
		// Revert restores the style from before the styler opened, including the shadows that were
		// switched off.
		Run("click Classic", "click Shade", "call MenuStudioStyler.ToggleShadows false", "click Revert", "frames 1");

		Assert.True(GiraffeUIManager.SInstance.MClockStudio.gameObject.activeSelf);
		Assert.Equal(ClockPartStyle.Solid, Part(3, 0).GetStyle());
		Assert.True(Part(3, 0).GetComponentInChildren<PartShadow>(true).gameObject.activeSelf);
	}

	[Fact]
	public void PaintAndStyleAppliedInTheStudioComeBackAtTheNextStart()
	{
		OpenPainter();
		Run("click Gear T12S0", "call GiraffeSimpleColorPickerController.PickColor 1 0 0", "click Apply", "frames 1");
		Run("call MenuClockStudio.ClickStyler", "frames 2", "click Crown", "click Ghost", "toggle Glow/Neon", "click Apply", "frames 1");
		// Leaving through the layout menu's Apply runs before the restart, and the restart then
		// loads whatever was saved.
		Run("call MenuClockStudio.ClickBack", "frames 1", "call MenuMain.ClickLayout", "frames 1", "call MenuSettingsLayout.ClickApply", "frames 5");

		Start();

		Assert.Equal(Red, Part(0, 1).GetColor());
		Assert.Equal(ClockPartStyle.Ghost, Part(6, 0).GetStyle());
		Assert.Equal(2, Part(6, 0).GetGlowLevel());
		// The crown's colour is unaffected by the paint, and styling the crown leaves part (0,1)
		// Solid.
		Assert.Contains("Gear T40S8 #FFDF70", Run("show Crown"));
		Assert.Equal(ClockPartStyle.Solid, Part(0, 1).GetStyle());
	}
}
