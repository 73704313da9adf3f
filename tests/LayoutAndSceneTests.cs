/*
 * Runs the layout menu and the scene background menus through host commands and checks the clock
 * container's position, scale and angle, the background SpriteRenderer, the files under the data
 * folder and what the host printed. The sliders map their 0 to 1 values around a middle of 0.5: an
 * Offset X of 0.75 moves the clock 150 units, a zoom of 1 doubles it, and a rotation of 0.75 turns
 * it 90 degrees. Stock packs owned and not owned, imported images with their paging and delete
 * mode, and scene themes saved and loaded by name follow in turn.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The layout, the scene background and scene themes, through the host.
public class LayoutAndSceneTests : HostTest
{
	/// <summary>
	/// These look the singletons up on each use, so they follow a new Start.
	/// </summary>
	static Transform Container { get { return SettingsManager_Layout.Instance.ClockContainer; } }
	static SpriteRenderer Bg { get { return SettingsManager_Scene.Instance.Background; } }
	static MenuSceneBackground Menu { get { return GiraffeUIManager.SInstance.MSceneStudioBackground.GetComponent<MenuSceneBackground>(); } }

	void OpenBackground()
	{
		// Opens the background image menu from the scene studio.
		Run("call MenuMain.ClickSceneStudio", "click BgImage", "frames 2");
	}

	string Import()
	{
		// A blank 400 by 300 texture, encoded as PNG and then as Base64 so it fits on one event
		// command line.
		string png = Convert.ToBase64String(new Texture2D(400, 300).EncodeToPNG());
		// ClickImportNewImage asks Android for an image and shows the load lock, so the
		// ClickDeleteMode right after it is refused. The two events then deliver the image and its
		// thumbnail, and four frames let the import finish; the printed output is returned for
		// checks.
		return Run("call MenuSceneBackground.ClickImportNewImage", "call MenuSceneBackground.ClickDeleteMode", "event return_image " + png, "event return_image_thumb " + png, "frames 4");
	}

	[Fact]
	public void LayoutSlidersMoveZoomAndTurnTheClockAndApplyIsKept()
	{
		Start();
		Run("call MenuMain.ClickLayout", "frames 2");

		Run("call MenuSettingsLayout.ChangeOffsetX 0.75", "call MenuSettingsLayout.ChangeZoom 1", "call MenuSettingsLayout.ChangeRotation 0.75");

		// Offset X 0.75 gives (0.75 - 0.5) × 600 = 150, zoom 1 gives a scale of 2, and rotation
		// 0.75 gives (0.75 - 0.5) × 360 = 90 degrees.
		Assert.Equal(150f, Container.position.x, 3);
		Assert.Equal(2f, Container.localScale.x, 3);
		Assert.Equal(90f, Container.eulerAngles.z, 3);
		// show prints each slider with its value, so the menu state can be read as text.
		Assert.Contains("OffsetX value=0.75", Run("show MenuSettingsLayout"));
		Run("call MenuSettingsLayout.ClickApply", "frames 5");
		Assert.True(File.Exists(Data + "/Persistent/Layout.binary"));
		// After a restart the saved offset comes back both in the setting and in the reopened
		// slider.
		Start();
		Assert.Equal(0.75f, SettingsManager_Layout.GetCurrentOffset().x);
		Assert.Contains("Rotation value=0.75", Run("call MenuMain.ClickLayout", "frames 2", "show MenuSettingsLayout"));
	}

	[Fact]
	public void LayoutCentreButtonsResetAndRevertPutsBackTheOpeningValues()
	{
		Start();
		// Zoom 1 is applied first so that Revert later has a value other than the default to
		// return to.
		Run("call MenuMain.ClickLayout", "frames 2", "call MenuSettingsLayout.ChangeZoom 1", "call MenuSettingsLayout.ClickApply", "frames 5");
		Run("call MenuMain.ClickLayout", "frames 2", "call MenuSettingsLayout.ChangeOffsetX 0", "call MenuSettingsLayout.ChangeOffsetY 1", "call MenuSettingsLayout.ChangeRotation 1");

		// The four centre buttons put offsets, zoom and rotation back to their middle values:
		// position at the origin, scale 1, no turn.
		Run("call MenuSettingsLayout.SetOffsetXToZero", "call MenuSettingsLayout.SetOffsetYToZero", "call MenuSettingsLayout.SetZoomToZero", "call MenuSettingsLayout.SetRotationToZero");

		Assert.Equal(Vector3.zero, Container.position);
		Assert.Equal(1f, Container.localScale.x, 3);
		Assert.Equal(0f, Container.eulerAngles.z, 3);
		// Revert returns to the values the menu opened with, the default middle offset (x = 0) and
		// the applied zoom of 2, then closes to the main menu.
		Run("call MenuSettingsLayout.ChangeOffsetX 0", "call MenuSettingsLayout.ClickRevert");
		Assert.Equal(0f, Container.position.x, 3);
		Assert.Equal(2f, Container.localScale.x, 3);
		Assert.True(GiraffeUIManager.SInstance.MMain.gameObject.activeSelf);
	}

	[Fact]
	public void InLandscapeTheOffsetXSliderMovesTheClockAlongY()
	{
		Start();
		Run("screen 1920 1080", "frames 10", "call MenuMain.ClickLayout", "frames 2");

		Run("call MenuSettingsLayout.ChangeOffsetX 0.75");

		// In landscape the X slider drives y: (0.75 - 0.5) × 1000 = 250, and x stays 0.
		Assert.Equal(0f, Container.position.x, 3);
		Assert.Equal(250f, Container.position.y, 3);
	}

	[Fact]
	public void AStockImageOfTheFreePackBecomesTheBackgroundAndApplySavesIt()
	{
		Start();
		// #FFBF33 marks the selected background button; with nothing saved, BgNone is the one
		// selected.
		Assert.Contains("BgNone button #FFBF33", Run("call MenuMain.ClickSceneStudio", "show MenuSceneStudio"));
		Run("click BgImage", "frames 2");
		// The first feature is the free pack, and the dynamic stock panel stays hidden.
		Assert.Equal("Free Pack", Menu.TMainFeature.text);
		Assert.False(Menu.RTDynaStock.gameObject.activeSelf);

		// Aurora's group lists Glacier but not Harbor, so only the clicked group's images are
		// shown.
		string shown = Run("click Feature", "click Aurora", "show GroupSelectable");

		Assert.Contains("Glacier", shown);
		Assert.DoesNotContain("Harbor", shown);
		Assert.NotNull(Bg.sprite);
		// Before any placement is chosen the portrait scale is 2.4, the height fit that the
		// Stretch step below also shows.
		Assert.Equal(2.4f, Bg.transform.localScale.x, 3);
		// Apply writes Scene.binary and moves the highlight to BgImage; BgNone then clears the
		// sprite.
		Run("call MenuSceneBackground.ClickApply", "frames 5");
		Assert.True(File.Exists(Data + "/Persistent/Scene.binary"));
		Assert.Contains("BgImage button #FFBF33", Run("show MenuSceneStudio"));
		Run("click BgNone");
		Assert.Null(Bg.sprite);
	}

	[Fact]
	public void PlacementAndRotationOfTheShownOrientationFitTheImageToTheScreen()
	{
		Start();
		OpenBackground();
		Run("click Feature", "click Aurora", "toggle P/Fit");
		// Fit scales by 2.25, so the image is 1080 / 2.25 = 480 units wide on screen.
		Assert.Equal(2.25f, Bg.transform.localScale.x, 3);
		Assert.Equal(1080f, Bg.sprite.rect.width / Bg.sprite.pixelsPerUnit * Bg.transform.localScale.x, 1);
		Run("toggle P/Stretch");
		// Stretch fits width and height separately, 2.25 across and 2.4 down, so the image is 1920
		// / 2.4 = 800 units tall.
		Assert.Equal(new Vector3(2.25f, 2.4f, 1f), Bg.transform.localScale);
		Run("toggle P/Raw");
		Assert.Equal(Vector3.one, Bg.transform.localScale);
		Run("toggle Rotation/P/CW90", "toggle P/Clip");
		// Turned by 90, the 480 by 800 image lies 800 wide and 480 tall. Covering 1080 by 1920
		// needs the larger of 1080 / 800 = 1.35 and 1920 / 480 = 4, so Clip gives 4, and the turn
		// shows as z = 270.
		Assert.Equal(4f, Bg.transform.localScale.x, 3);
		Assert.Equal(270f, Bg.transform.eulerAngles.z, 3);

		// Brightness 0.5 tints the sprite to half grey, and the turn to landscape switches to the
		// landscape rotation, which was never changed.
		Run("call MenuSceneBackground.OnBrightnessValueChanged 0.5", "screen 1920 1080", "frames 10");

		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), Bg.color);
		Assert.Equal(0f, Bg.transform.eulerAngles.z, 3);
		// Clip stays the placement reported for false after the turn.
		Assert.Equal(SettingsManager_Scene.PlacementStrategy.Clip, SettingsManager_Scene.GetPlacementStrategy(false));
		// Choosing another image resets the landscape placement toggle to Clip, even though Fit
		// was just selected.
		Run("toggle L/Fit", "click Beach");
		Assert.True(Menu.ToPlacement_L_Clip.isOn);
	}

	[Fact]
	public void APackNotOwnedPreviewsWithoutApplyAndItsPurchaseEndsUnpaid()
	{
		Start();
		// The store lists img_space at $0.99 before the menu opens.
		Run("event billing_items_available img_space,$0.99");
		OpenBackground();
		// The feature texture of the first page is kept to see whether paging releases it.
		Texture2D feature = Menu.BMainFeature.image.sprite.texture;
		Run("call MenuSceneBackground.ClickNextPage", "frames 1");
		// Unity's == counts a destroyed object as null, which Assert.Null would not.
		Assert.True(feature == null);
		// The second page shows the store panel; two pages further on, the buy text reads STORE
		// UNAVAILABLE and ClickBuy prints nothing beyond its own echo.
		Assert.True(Menu.GOStore.activeInHierarchy);
		Run("call MenuSceneBackground.ClickNextPage", "call MenuSceneBackground.ClickNextPage");
		Assert.Equal("STORE UNAVAILABLE", Menu.T_Buy.text);
		// \r is removed so the comparison holds for either line ending.
		Assert.Equal("> call MenuSceneBackground.ClickBuy\n", Run("call MenuSceneBackground.ClickBuy").Replace("\r", ""));

		Run("call MenuSceneBackground.ClickPreviousPage", "click Feature", "click Galaxy");

		// Galaxy is not owned, so it is previewed with its price shown and with no Apply button.
		Assert.Equal("$0.99", Menu.T_Buy.text);
		Assert.NotNull(Bg.sprite);
		Assert.False(Menu.GOApply.activeSelf);
		string bought = Run("call MenuSceneBackground.ClickBuy", "frames 3");
		// The purchase goes to Android and ends unpaid, which clears the previewed sprite.
		Assert.Contains("android: BillingPurchase(img_space)", bought);
		Assert.Contains("Transaction incomplete.", bought);
		Assert.Null(Bg.sprite);
		// Clicking Galaxy again and hiding the menu must not bring the unowned image back.
		Run("click Galaxy", "event hide_menu", "frames 1");
		Assert.Null(Bg.sprite);
	}

	[Fact]
	public void ANotOwnedPreviewIsRevertedWhenLeftNotAgainAtLaterMenus()
	{
		Start();
		OpenBackground();
		// Beach is applied first, so Beach is what Revert must return to.
		Run("click Feature", "click Beach", "call MenuSceneBackground.ClickApply", "frames 3");
		Run("click BgImage", "frames 2", "call MenuSceneBackground.ClickNextPage", "call MenuSceneBackground.ClickNextPage", "click Feature", "click Galaxy");

		Run("call MenuSceneBackground.ClickRevert", "frames 2");
		// Revert drops the Galaxy preview and shows Beach again, 800 pixels wide.
		Assert.Equal(800f, Bg.sprite.rect.width);
		// BgNone, chosen afterwards and left with Back, must stay, without the earlier revert
		// running again.
		Run("click BgNone", "call MenuSceneStudio.ClickBack", "frames 3");

		Assert.Null(Bg.sprite);
	}

	[Fact]
	public void ImportedImagesComeInPagesOfSixAndDeleteModeDeletesTheClickedOne()
	{
		Start();
		OpenBackground();
		Run("click Imported");
		// The first Import's output shows the request to Android and the delete mode refused under
		// the load lock.
		string first = Import();
		Assert.Contains("android: RequestImageFromAndroid()", first);
		Assert.Contains("refused: the load lock is shown", first);
		for (int i = 0; i < 6; i++)
		{
			Import();
		}
		// Seven images make a full page of six and a page of one; the view shows a page holding a
		// single image, with its item marked selected.
		Assert.Equal(7, SettingsManager_Scene.GetImportedImages().Length);
		Assert.Equal(Menu.CSelected, Menu.BSelectableItems[0].image.color);
		Assert.False(Menu.BSelectableItems[1].gameObject.activeSelf);

		string name = Menu.BSelectableItems[0].name;
		Run("click " + name);
		// Clicking the item makes it the background, 400 pixels wide like the imported PNG.
		Assert.Equal(400f, Bg.sprite.rect.width);
		// Paging back and forth ends on the first page, and delete mode is then switched on.
		Run("call MenuSceneBackground.ClickPreviousPage", "call MenuSceneBackground.ClickNextPage", "call MenuSceneBackground.ClickPreviousPage", "call MenuSceneBackground.ClickDeleteMode");
		Run("click " + Menu.BSelectableItems[0].name, "frames 2");

		// Deleting an image on the first page leaves six and keeps the background, which came from
		// another image.
		Assert.Equal(6, SettingsManager_Scene.GetImportedImages().Length);
		Assert.NotNull(Bg.sprite);
		// Deleting the image in use removes its thumbnail file and clears the background.
		Run("click " + name, "frames 2");
		Assert.False(File.Exists(Data + "/Images/Imported/" + name + "_T.binary"));
		Assert.Null(Bg.sprite);
	}

	[Fact]
	public void ASceneThemeIsSavedByNameFromTheAndroidDialog()
	{
		Start();
		OpenBackground();
		Run("click Feature", "click Beach", "call MenuSceneBackground.ClickApply", "frames 3");

		// click_save carries two leading characters before the name. 00 alone leaves the name
		// empty and prints the warning, while 00Sunset saves Sunset.binary.
		string saved = Run("call MenuSceneStudio.ClickSave", "frames 2", "event click_save 00", "event click_save 00Sunset", "frames 4");

		Assert.Contains("android: ShowSaveMenu(no)", saved);
		Assert.Contains("You must enter a name!", saved);
		Assert.Contains("Scene Saved!", saved);
		Assert.True(File.Exists(Data + "/Scene Themes/Sunset.binary"));
		// Saving under an existing name opens a confirmation prompt that names it.
		Run("call MenuSceneStudio.ClickSave", "frames 2", "event click_save 00Sunset", "frames 10");
		Assert.Contains("Name \"Sunset\"", Run("show ConfirmationPrompt"));

		MenuSceneSave save = GiraffeUIManager.SInstance.MSceneSave.GetComponent<MenuSceneSave>();
		// Back leaves the prompt; typing an existing name then highlights its button, and
		// click_clear removes the highlight.
		Run("event back_pressed", "frames 10");
		save.OnIFChange("Sunset");
		Assert.Contains("Sunset button #FFBF33", Run("show MenuSceneSave"));
		Assert.DoesNotContain("#FFBF33", Run("event click_clear", "show MenuSceneSave"));
	}

	[Fact]
	public void ASceneThemeLoadsForAProUserAndRevertOrApplyReturnToTheStudio()
	{
		Start();
		OpenBackground();
		Run("click Feature", "click Beach", "call MenuSceneBackground.ClickApply", "frames 3");
		// Sunset holds the Beach background, and BgNone then clears the scene so that a load can
		// be seen.
		Run("call MenuSceneStudio.ClickSave", "frames 2", "event click_save 00Sunset", "frames 4", "click BgNone");
		// A user without the pro flag gets the preview under the free version's blocker.
		Assert.Contains("under the free version's blocker", Run("call MenuSceneStudio.ClickLoad", "frames 2", "click Sunset"));
		Run("call MenuSceneLoad.ClickRevert", "frames 2");
		// is_powerful is set directly to act as a pro user.
		GiraffeUIManager.SInstance.MSceneLoad.GetComponent<MenuSceneLoad>().is_powerful = true;

		Run("call MenuSceneStudio.ClickLoad", "frames 2", "click Sunset");
		Assert.NotNull(Bg.sprite);
		// Revert takes the preview off again, while Apply keeps it and returns to the studio with
		// BgImage highlighted.
		Run("call MenuSceneLoad.ClickRevert", "frames 2");
		Assert.Null(Bg.sprite);
		Run("call MenuSceneStudio.ClickLoad", "frames 2", "click Sunset", "call MenuSceneLoad.ClickApply", "frames 2");

		Assert.NotNull(Bg.sprite);
		Assert.True(GiraffeUIManager.SInstance.MSceneStudio.gameObject.activeSelf);
		Assert.Contains("BgImage button #FFBF33", Run("show MenuSceneStudio"));

		// A broken theme file gives a Load FAILED toast, and saving Sunset again over it with
		// Confirm must not print Save failed.
		File.WriteAllText(Data + "/Scene Themes/Sunset.binary", "not a scene");
		Assert.Contains("android: RequestToast(Load FAILED)", Run("call MenuSceneStudio.ClickLoad", "frames 2", "click Sunset", "call MenuSceneLoad.ClickApply", "frames 2"));
		Assert.DoesNotContain("Save failed", Run("call MenuSceneStudio.ClickSave", "frames 2", "event click_save 00Sunset", "frames 10", "call MenuSceneSave.ClickConfirm", "frames 5"));
	}
}
