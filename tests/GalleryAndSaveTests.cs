using System.IO;
using System.Linq;
using MiviRo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The clock gallery with its themes, and saving a clock theme.
public class GalleryAndSaveTests : HostTest
{
	/// <summary>
	/// Plain RGB colours, so alpha is 1 and the comparisons with GetColor are exact.
	/// </summary>
	static readonly Color Red = new Color(1f, 0f, 0f), Blue = new Color(0f, 0f, 1f);

	MenuClockGallery Gallery { get { return GiraffeUIManager.SInstance.MClockGallery.GetComponent<MenuClockGallery>(); } }
	MenuSave Save { get { return GiraffeUIManager.SInstance.MSave.GetComponent<MenuSave>(); } }
	ClockActual Clock { get { return ClockManager.Instance.ClockCurrent; } }
	string Night { get { return Data + "/Themes/Classic/Night"; } }

	// From the main menu: the studio's save menu, saved as Night with the layout and scene flags; ends in the studio.
	void SaveNight(string flags)
	{
		// The two characters before the name are the layout and scene flags. "11" writes Clock,
		// Layout and Scene files; "00" writes Clock.binary only.
		Run("call MenuMain.ClickClockStudio", "call MenuClockStudio.ClickSave", "frames 1", "event click_save " + flags + "Night", "frames 5");
	}

	void OpenThemes()
	{
		Run("call MenuClockStudio.ClickBack", "call MenuMain.ClickClockGallery", "frames 2", "call MenuClockGallery.ClickThemeIndicator", "frames 10");
	}

	static void SetScene()
	{
		SettingsManager_Scene.SetNewStockImage("Free/Beach", SettingsManager_Scene.RotationStrategy.CW90, SettingsManager_Scene.PlacementStrategy.Fit, SettingsManager_Scene.RotationStrategy.CW0, SettingsManager_Scene.PlacementStrategy.Raw);
	}

	[Fact]
	public void GalleryShowsTheCurrentClockAndApplyDoesNotKeepAShopClock()
	{
		Start();
		SettingsManager_Layout.SetNewRotation(0.75f);
		SetScene();
		// A billing event of "sku,price" gives Skeleton a price. Without it the gallery shows
		// "Store Unavailable".
		Run("event billing_items_available clk_skeleton,$1.99", "call MenuMain.ClickClockGallery", "frames 2");

		string page = Run("show ClockPane");
		Assert.Contains("ClockTitle \"Classic\"", page);
		Assert.Contains("sprite=Classic image", page);
		Assert.DoesNotContain("Prev", page);
		Assert.Contains("Next button", page);
		Assert.Contains("Owned button(off)", page);
		Assert.Equal("\"On The Go\" Theme", Gallery.ThemeTitle.text);
		Run("call MenuClockGallery.ClickThemeIndicator", "frames 10");
		Assert.Contains("refused: Brass is under the free version's blocker", Run("click Brass"));
		Run("call MenuClockGallery.BackToClocks", "frames 10");

		page = Run("call MenuClockGallery.ClickNext", "frames 2", "show ClockPane");
		Assert.Equal("Skeleton", Clock.name);
		Assert.Contains("Price \"$1.99\"", page);
		Assert.False(Gallery.B_Apply.gameObject.activeSelf);
		// A shop clock is previewed with the default layout and scene, not the user's 0.75 and
		// beach image.
		Assert.Equal(0.5f, SettingsManager_Layout.GetCurrentRotation());
		Assert.False(SettingsManager_Scene.IsUsingImageForBackground());

		// Called directly, because the Apply button is hidden for an unowned clock. It must
		// restore Classic and the saved layout and scene.
		Gallery.ClickApply();
		Assert.Equal("Classic", Clock.name);
		Assert.Equal(0.75f, SettingsManager_Layout.GetCurrentRotation());
		Assert.True(SettingsManager_Scene.IsUsingImageForBackground());
		Assert.True(GiraffeUIManager.SInstance.MMain.gameObject.activeSelf);
	}

	[Fact]
	public void NoPriceShowsStoreUnavailableAndTheProClockTheStoreButton()
	{
		Start();
		Run("call MenuMain.ClickClockGallery", "frames 2", "call MenuClockGallery.ClickNext");
		Assert.Equal("Store Unavailable", Gallery.TBuy.text);

		Run("call MenuClockGallery.ClickNext");
		Assert.Equal("Tourbillon", Clock.name);
		Assert.True(Gallery.GOStore.activeSelf);
		Assert.False(Gallery.GOBuy.activeSelf);
		// Tourbillon is last in the list, so Next is hidden.
		Assert.False(Gallery.B_Next.gameObject.activeSelf);

		Run("call MenuClockGallery.ClickOwned");
		Assert.Equal("Classic", Clock.name);
		Assert.True(Gallery.GOTheme.activeSelf);
	}

	[Fact]
	public void CallsNoShownControlIsWiredToAreRefusedAndGrantNothing()
	{
		Start();

		// The host's call command refuses methods that no active control reaches. Tests that need
		// them call them directly in C#, as at MarkSkuAsOwned and PremiumToggle elsewhere.
		string said = Run("call BillingManager.MarkSkuAsOwned clk_skeleton", "call MenuMain.PremiumToggle true", "call GiraffeSimpleColorPickerController.PickColor 0 1 1");

		Assert.Contains("refused: no active control is wired to BillingManager.MarkSkuAsOwned", said);
		Assert.Contains("refused: no active control is wired to MenuMain.PremiumToggle", said);
		Assert.Contains("refused: no active control is wired to GiraffeSimpleColorPickerController.PickColor", said);
		Assert.False(GiraffeUIManager.SInstance.MMain.GetComponent<MenuMain>().GOEye.activeSelf);
		Run("click Gallery", "frames 2", "click Next");
		Assert.Equal("Skeleton", Clock.name);
		Assert.False(Gallery.B_Apply.gameObject.activeSelf);
	}

	[Fact]
	public void BuyingUnpaidEndsTheLockOnTheGalleryWithTransactionIncomplete()
	{
		Start();
		Run("call MenuMain.ClickClockGallery", "frames 2", "call MenuClockGallery.ClickNext");

		// The Next click after Buy is refused while the load lock covers the screen. With no
		// billing answer, two frames end the lock with the incomplete toast.
		string buy = Run("call MenuClockGallery.ClickBuy", "call MenuClockGallery.ClickNext");
		Assert.Contains("android: BillingPurchase(clk_skeleton)", buy);
		Assert.Contains("refused: the load lock is shown", buy);
		Assert.Contains("android: RequestToast(Transaction incomplete.)", Run("frames 2"));
		Assert.False(GiraffeUIManager.SInstance.RTLoadLock.gameObject.activeSelf);
		Assert.True(Gallery.gameObject.activeSelf);
		Assert.True(Gallery.GOBuy.activeSelf);
		Assert.Equal("Skeleton", Clock.name);
	}

	[Fact]
	public void APurchaseAnsweredWithItsSkuUnlocksTheClockForApply()
	{
		Start();
		Run("call MenuMain.ClickClockGallery", "frames 2", "call MenuClockGallery.ClickNext", "call MenuClockGallery.ClickBuy");

		// The billing answer is delivered directly, as the Android side would send it.
		BillingManager.DeliverPurchaseResult("clk_skeleton");

		Assert.Contains("android: RequestToast(Purchase successful; clock Unlocked! Thank you.)", Output);
		Assert.False(GiraffeUIManager.SInstance.RTLoadLock.gameObject.activeSelf);
		Assert.True(Gallery.GOTheme.activeSelf);
		Assert.True(Gallery.B_Apply.gameObject.activeSelf);
		Run("call MenuClockGallery.ClickApply");
		Assert.Equal("Skeleton", Clock.name);
	}

	[Fact]
	public void APurchaseThatMovesTheAppliedClockInTheListStillRevertsToItThere()
	{
		Start();
		// Owning clk_pro lets the second clock be applied. Buying Skeleton then changes the owned
		// list, yet Next must still land on the applied Tourbillon with its red paint.
		BillingManager.MarkSkuAsOwned("clk_pro");
		Run("call MenuMain.ClickClockGallery", "frames 2", "call MenuClockGallery.ClickNext", "call MenuClockGallery.ClickApply", "frames 2");
		Clock.Paint(Red);
		Run("call MenuMain.ClickClockGallery", "frames 2", "call MenuClockGallery.ClickShop", "call MenuClockGallery.ClickBuy");

		BillingManager.DeliverPurchaseResult("clk_skeleton");
		Run("call MenuClockGallery.ClickNext");

		Assert.Equal("Tourbillon", Clock.name);
		Assert.Equal(Red, Clock.GetColor());
		Assert.Equal("\"On The Go\" Theme", Gallery.ThemeTitle.text);
	}

	[Fact]
	public void CustomThemeLoadsItsClockLayoutSceneTheTogglesSwitchAndRevertPutsBack()
	{
		Start();
		Clock.Paint(Red);
		SettingsManager_Layout.SetNewRotation(0.75f);
		SetScene();
		SaveNight("11");
		Clock.Paint(Blue);
		SettingsManager_Layout.SetNewRotation(0.25f);
		SettingsManager_Scene.ResetScene();
		OpenThemes();

		Run("call MenuClockGallery.ClickThemeCatCustom", "click Night");
		Assert.Equal(Red, Clock.GetColor());
		Assert.Equal(0.75f, SettingsManager_Layout.GetCurrentRotation());
		Assert.True(SettingsManager_Scene.IsUsingImageForBackground());
		Assert.Equal("Night", Gallery.ThemeTitle.text);

		// Default layout is rotation 0.5, and Current scene is the reset one. Switching back to
		// Current layout gives the 0.25 set before the theme opened.
		Run("toggle TGLayout/Default", "toggle TGScene/Current");
		Assert.Equal(0.5f, SettingsManager_Layout.GetCurrentRotation());
		Assert.False(SettingsManager_Scene.IsUsingImageForBackground());
		Run("toggle TGLayout/Current", "toggle TGScene/Theme");
		Assert.Equal(0.25f, SettingsManager_Layout.GetCurrentRotation());
		Assert.True(SettingsManager_Scene.IsUsingImageForBackground());

		// Revert restores the clock, layout and scene from before the theme was opened.
		Run("call MenuClockGallery.ClickRevert");
		Assert.Equal(Blue, Clock.GetColor());
		Assert.Equal(0.25f, SettingsManager_Layout.GetCurrentRotation());
		Assert.False(SettingsManager_Scene.IsUsingImageForBackground());
	}

	[Fact]
	public void ThemesListSaysNoneFoundAndAThemeWithoutLayoutLeavesTheLayout()
	{
		Start();
		OpenThemes();
		Assert.Contains("No custom themes found", Run("call MenuClockGallery.ClickThemeCatCustom", "show List"));
		Run("call MenuClockGallery.ClickRevert");
		// "00" saves the clock alone. The theme then has no layout to offer, so its toggle stays
		// off and the current 0.25 stays.
		SaveNight("00");
		SettingsManager_Layout.SetNewRotation(0.25f);
		OpenThemes();

		Run("call MenuClockGallery.ClickThemeCatCustom", "click Night");

		Assert.Equal("Night", Gallery.ThemeTitle.text);
		Assert.Equal(0.25f, SettingsManager_Layout.GetCurrentRotation());
		Assert.True(Gallery.TLayoutCurrent.isOn);
		Assert.False(Gallery.TLayoutTheme.interactable);
	}

	[Fact]
	public void DeleteModeThenAThemeDeletesItsFolder()
	{
		Start();
		SaveNight("11");
		OpenThemes();
		Run("call MenuClockGallery.ClickThemeCatCustom", "call MenuClockGallery.ClickDeleteMode");
		Assert.Contains("Delete #FFFFFF", Run("show Night"));

		Run("click Night");

		Assert.False(Directory.Exists(Night));
	}

	[Fact]
	public void ThemeOnlyModeFromTheStudioRevertsOrAppliesBackToTheStudio()
	{
		Start();
		Clock.Paint(Red);
		SaveNight("00");
		Clock.Paint(Blue);

		Run("call MenuClockStudio.ClickLoad", "frames 10");
		Assert.True(Gallery.RTThemePane.gameObject.activeSelf);
		Assert.False(Gallery.RT_B_BackToClocks.gameObject.activeSelf);
		Run("call MenuClockGallery.ClickThemeCatCustom", "click Night", "click Revert");
		Assert.Equal(Blue, Clock.GetColor());
		Assert.True(GiraffeUIManager.SInstance.MClockStudio.gameObject.activeSelf);

		Run("call MenuClockStudio.ClickLoad", "frames 10", "call MenuClockGallery.ClickThemeCatCustom", "click Night", "click Apply");
		Assert.Equal(Red, Clock.GetColor());
		Assert.True(GiraffeUIManager.SInstance.MClockStudio.gameObject.activeSelf);
	}

	[Fact]
	public void StockThemeLoadsClockLayoutAndSceneForAProUser()
	{
		Start();
		GiraffeUIManager.SInstance.MMain.GetComponent<MenuMain>().PremiumToggle(true);
		// PremiumToggle alone leaves the free version's blocker over Brass. is_powerful is set as
		// well to get past it.
		Gallery.is_powerful = true;
		OpenThemes();

		Run("click Brass");

		Assert.Equal(new Color(0.8f, 0.6f, 0.25f), Clock.GetColor());
		// The Brass theme brings its own colour, a zoom of 0.45 and an image background.
		Assert.Equal(0.45f, SettingsManager_Layout.GetCurrentZoom(), 3);
		Assert.True(SettingsManager_Scene.IsUsingImageForBackground());
		Assert.True(Gallery.TSceneTheme.isOn);
	}

	[Fact]
	public void PreviewFlipsToTheWindowAndBack()
	{
		Start();
		Run("call MenuMain.ClickClockGallery", "frames 2", "call MenuClockGallery.ClickPreview", "frames 10");
		Assert.True(Gallery.PreviewPane.gameObject.activeSelf);
		Assert.False(Gallery.RegularPane.gameObject.activeSelf);

		Run("call MenuClockGallery.ClickPreviewWindow", "frames 10");

		Assert.False(Gallery.PreviewPane.gameObject.activeSelf);
		Assert.True(Gallery.RegularPane.gameObject.activeSelf);
	}

	[Fact]
	public void SavingAThemeFromTheStudioRefusesAnEmptyNameThenWritesItsFiles()
	{
		Start();
		string open = Run("call MenuMain.ClickClockStudio", "call MenuClockStudio.ClickSave", "frames 1", "show List");
		Assert.Contains("android: ShowSaveMenu(yes)", open);
		Assert.Contains("No custom themes found", open);

		// An empty name is refused before any folder is made, so Themes must not exist yet.
		Assert.Contains("android: RequestToast(You must enter a name!)", Run("event click_save 11", "frames 5"));
		Assert.False(Directory.Exists(Data + "/Themes"));

		string saved = Run("event click_save 11Night", "frames 5");
		Assert.Contains("android: RequestToast(Theme Saved!)", saved);
		Assert.Contains("android: HideSaveMenu()", saved);
		// Sorted, because GetFiles gives no fixed order.
		Assert.Equal(new[] { "Clock.binary", "Layout.binary", "Scene.binary" }, Directory.GetFiles(Night).Select(Path.GetFileName).OrderBy(f => f));
		Assert.True(GiraffeUIManager.SInstance.MClockStudio.gameObject.activeSelf);
	}

	[Fact]
	public void SavingAnExistingNameAsksFirstAndConfirmOverwrites()
	{
		Start();
		SaveNight("11");
		Run("call MenuClockStudio.ClickSave", "frames 1", "event click_save 00Night", "frames 10");
		Assert.True(Save.RTConfirmationPrompt.gameObject.activeSelf);
		Assert.Equal("Night", Save.TConfimrationName.text);

		// Back closes the prompt without writing, so all three earlier files remain.
		Run("event back_pressed", "frames 10");
		Assert.False(Save.RTConfirmationPrompt.gameObject.activeSelf);
		Assert.Equal(3, Directory.GetFiles(Night).Length);

		// Confirming with "00" replaces the folder's contents, leaving Clock.binary only.
		Run("event click_save 00Night", "frames 10", "call MenuSave.ClickConfirm", "frames 5");
		Assert.Equal(new[] { Night + "/Clock.binary" }, Directory.GetFiles(Night));
		Assert.True(GiraffeUIManager.SInstance.MClockStudio.gameObject.activeSelf);
	}

	[Fact]
	public void ListItemSelectsClearUnselectsAndCancelDestroysTheList()
	{
		Start();
		SaveNight("11");
		Run("call MenuClockStudio.ClickSave", "frames 1");
		Button port = Save.RTListParentPort.GetComponentInChildren<Button>();

		Assert.Contains("android: SetNewInputFieldText(Night)", Run("click Night"));
		Assert.Equal(Save.CSelected, port.image.color);
		Run("event click_clear");
		Assert.Equal(Save.CUnselected, port.image.color);
		Save.OnIFChange("Night");
		// The landscape list is inactive in portrait, so inactive children are included. Typing
		// the name selects the entry in both lists.
		Assert.Equal(Save.CSelected, Save.RTListParentLand.GetComponentInChildren<Button>(true).image.color);
		Assert.Equal(Save.CSelected, port.image.color);
		Run("event click_clear");
		Assert.Equal(Save.CUnselected, Save.RTListParentLand.GetComponentInChildren<Button>(true).image.color);

		string left = Run("event click_cancel", "frames 1");
		Assert.Contains("android: HideSaveMenu()", left);
		Assert.True(port == null);
		Assert.True(GiraffeUIManager.SInstance.MClockStudio.gameObject.activeSelf);
	}
}
